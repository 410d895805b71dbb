/*
 * Compares the level of the selected profile's last played stage with the level an unlock popup
 * was last handled for. If the stage level is higher, it records that level and saves the profile
 * before any popup appears. For levels other than 1, a coroutine waits a second and then finds
 * what unlocks at that level. It checks creatures, environment units, special skills, items and
 * finally auto heroes, in that order, and shows at most one popup built from a Hashtable of
 * attributes.
 */
using UnityEngine;
using System.Collections;

public class UnlockWatcher : MonoBehaviour {
	private UserProfile userProfile;
	/// <summary>
	/// Stage level of the last played stage, set in Start and read later by the coroutine.
	/// </summary>
	private int currentLevel;
	/// <summary>
	/// Level for which an unlock popup was already handled, read from the profile.
	/// </summary>
	private int unlockNoteLevel;
	
	// Use this for initialization
	private void Start () {
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		int lastDungeon = userProfile.GetLastDungeon();
		int lastStage = userProfile.GetLastStage(lastDungeon);
		currentLevel = Manager.DungeonConfig.GetStageLevel(lastDungeon, lastStage);
		unlockNoteLevel = userProfile.UnlockNotificationLevel;
		
		// Each level is handled once. For example, with a stored notification level of 3 and a
		// current level of 4, the popup runs and 4 is saved, so the next Start at level 4 does
		// nothing.
		if(unlockNoteLevel < currentLevel) {
			// Show popup
			if(currentLevel != 1) {
				// Stopping by name first keeps a second copy of the coroutine from running
				// alongside one already started.
				StopCoroutine("ShowUnlockPopup");
				StartCoroutine("ShowUnlockPopup");
			}
			
			// Update Note Level
			userProfile.UnlockNotificationLevel = currentLevel;
			// The save happens right away, before the one-second wait, so the level counts as
			// handled even if the scene ends before the popup opens.
			userProfile.SaveUserProfile();
		}
	}
	
	private IEnumerator ShowUnlockPopup()
	{
		yield return new WaitForSeconds(1.0f);
		
		Hashtable attMap = new Hashtable();
		int unlockType = 0;
		Localization loc = Localization.instance;
		
		// check unit unlock
		System.Collections.ArrayList summonUnitList = Manager.ArmyUnitConfig.GetSummonUnitListByUnlockLevel(currentLevel);
		// Only the first definition of the first non-empty category is shown. If it lacks an icon,
		// the coroutine ends with no popup and later categories are not checked.
		if(summonUnitList.Count >  0) {
			if(((Definition)summonUnitList[0]).AttributeMap["icon"] != null) {
				attMap.Add("Image", ((Definition)summonUnitList[0]).GetAttributeValue("icon"));
				if(((Definition)summonUnitList[0]).AttributeMap["name"] != null) {
					// The bracketed hex tag colours the localized name that follows; if the
					// definition has no name, the title ends with the tag alone.
					attMap.Add("Title", loc.Get("txt_UnlockCreature") + " [FFFF10]" + loc.Get(((Definition)summonUnitList[0]).GetAttributeValue("name")));
				} else {
					attMap.Add("Title", loc.Get("txt_UnlockCreature") + " [FFFF10]");
				}
				
				if(((Definition)summonUnitList[0]).AttributeMap["Description"] != null) {
					attMap.Add("Message", loc.Get(((Definition)summonUnitList[0]).GetAttributeValue("Description")));
				}
				unlockType = 1;
			} else {
				yield break;
			}
		} else {
			// check environment unit unlock
			System.Collections.ArrayList envUnitList = Manager.EnvUnitConfig.GetEnvUnitListByUnlockLevel(currentLevel);
			if(envUnitList.Count >  0) {
				// show env unit unlock popup
				if(((Definition)envUnitList[0]).AttributeMap["icon"] != null) {
					attMap.Add("Image", ((Definition)envUnitList[0]).GetAttributeValue("icon"));
					if(((Definition)envUnitList[0]).AttributeMap["name"] != null) {
						attMap.Add("Title", loc.Get("txt_UnlockCreature") + " [FFFF10]" + loc.Get(((Definition)envUnitList[0]).GetAttributeValue("name")));
					} else {
						attMap.Add("Title", loc.Get("txt_UnlockCreature") + " [FFFF10]");
					}
					
					if(((Definition)envUnitList[0]).AttributeMap["Description"] != null) {
						attMap.Add("Message", loc.Get(((Definition)envUnitList[0]).GetAttributeValue("Description")));
					}
					unlockType = 2;
				} else {
					yield break;
				}
			} else {
				// check special skill unlock
				string owner = Manager.UserProfileManager.GetSelectedHero();
				// Special skills are looked up for the selected hero only.
				System.Collections.ArrayList skillUnitList = Manager.SpConfig.GetSpUnitListByUnlockLevel(owner, currentLevel);
				if(skillUnitList.Count >  0) {
					// show special skill unlock popup
					if(((Definition)skillUnitList[0]).AttributeMap["icon"] != null) {
						attMap.Add("Image", ((Definition)skillUnitList[0]).GetAttributeValue("icon"));
						if(((Definition)skillUnitList[0]).AttributeMap["name"] != null) {
							// Unlike the other categories, the special-skill title puts the skill
							// name on a new line.
							attMap.Add("Title", loc.Get("txt_UnlockSP") + " [FFFF10]\n" + loc.Get(((Definition)skillUnitList[0]).GetAttributeValue("name")));
						} else {
							attMap.Add("Title", loc.Get("txt_UnlockSP") + " [FFFF10]");
						}
						
						if(((Definition)skillUnitList[0]).AttributeMap["Description"] != null) {
							attMap.Add("Message", loc.Get(((Definition)skillUnitList[0]).GetAttributeValue("Description")));
						}
						unlockType = 3;
					} else {
						yield break;
					}
				} else {
					// check item unlock
					System.Collections.ArrayList itemUnitList = Manager.ItemConfig.GetItemListByUnlockLevel(currentLevel);
					if(itemUnitList.Count >  0) {
						// show item unlock popup
						if(((Definition)itemUnitList[0]).AttributeMap["icon"] != null) {
							attMap.Add("Image", ((Definition)itemUnitList[0]).GetAttributeValue("icon"));
							if(((Definition)itemUnitList[0]).AttributeMap["name"] != null) {
								attMap.Add("Title", loc.Get("txt_UnlockItem") + " [FFFF10]" + loc.Get(((Definition)itemUnitList[0]).GetAttributeValue("name")));	
							} else {
								attMap.Add("Title", loc.Get("txt_UnlockItem") + " [FFFF10]");		
							}
							
							if(((Definition)itemUnitList[0]).AttributeMap["Description"] != null) {
								attMap.Add("Message", loc.Get(((Definition)itemUnitList[0]).GetAttributeValue("Description")));
							}
							unlockType = 4;
						} else {
							yield break;
						}
					} else {
						// check Auto Hero unlock
						string heroKey = Manager.UserProfileManager.GetSelectedHero();
						Definition heroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(heroKey);
						string autoHeroKey = string.Empty;
						// -1 marks that no auto hero unlocks at this level; it stays -1 unless one
						// of the three checks below matches.
						unlockType = -1; 
						
						if(heroDef.AttributeMap["unlockSlayer"] != null) {
							// The attribute must parse as an integer, or int.Parse throws and the
							// coroutine stops. The checks run in the order Slayer, Gunner, Mage,
							// so when two share the current level the later one wins: with
							// unlockSlayer and unlockMage both 7 at level 7, autoHeroKey ends as
							// Mage.
							int lockLevel = int.Parse(heroDef.GetAttributeValue("unlockSlayer"));
							if(currentLevel == lockLevel) {
								unlockType =  1;
								autoHeroKey = "Slayer";
							}
						}
						
						if(heroDef.AttributeMap["unlockGunner"] != null) {
							int lockLevel = int.Parse(heroDef.GetAttributeValue("unlockGunner"));
							if(currentLevel == lockLevel) {
								unlockType = 1;
								autoHeroKey = "Gunner";
							}
						}
						
						if(heroDef.AttributeMap["unlockMage"] != null) {
							Debug.Log("ShowUnlockPopup - unlockMage");
							int lockLevel = int.Parse(heroDef.GetAttributeValue("unlockMage"));
							if(currentLevel == lockLevel) {
								unlockType = 1;
								autoHeroKey = "Mage";
							}
						}
						
						if(unlockType != -1 ) {
							Definition autoHeroDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(autoHeroKey);
							// Unlike the other categories, the icon is added here without checking
							// that it exists.
							attMap.Add("Image", autoHeroDef.GetAttributeValue("icon"));
							if(autoHeroDef.AttributeMap["name"] != null) {
								attMap.Add("Title", loc.Get("txt_UnlockHero") + " [FFFF10]" + loc.Get(autoHeroDef.GetAttributeValue("name")));
							} else {
								attMap.Add("Title", loc.Get("txt_UnlockHero") + " [FFFF10]");
							}
							
							if(autoHeroDef.AttributeMap["Description"] != null) {
								attMap.Add("Message", loc.Get(autoHeroDef.GetAttributeValue("Description")));
							}
						}
					}
				}
			}
		}
		
		// Types 1 to 4 mean a popup was prepared; -1 (nothing unlocks at this level) skips it.
		if(unlockType > 0) {
			// Common Setting
			attMap.Add("CloseButtonVisible", "false");
			attMap.Add("OKButtonLabel", loc.Get("txt_OK"));
			attMap.Add("OKButtonPosition", "0,-130");
			attMap.Add("PopupIcon", "UI_popup_icon_unlock");
			attMap.Add("MessagePosition", "-170,0");
			attMap.Add("MessageScale", "22,22");
			attMap.Add("MessageLineWidth", "550");
			attMap.Add("MessagePivot", System.Enum.GetName(typeof(UIWidget.Pivot), UIWidget.Pivot.Left));
			attMap.Add("ImagePosition", "-240,0");
			
			// Show Popup
			string msgKey = ((int)PopupType.Massage).ToString();
			Definition msgDef = new Definition(msgKey);
			msgDef.AttributeMap = attMap;
		 	Manager.PopupManager.ShowPopup(null, msgDef);
			
			Manager.Audio.SoundControl.PlaySFX(1);	// Popup Show
		}
	}
}
