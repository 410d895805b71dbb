/*
 * Drives one dungeon-selection icon. setupIcon reads a dungeon Definition for the coming-soon
 * flag, name, sprites and id. ChangeIcon then sets the glow, lock, collider and button state from
 * the selection and the profile's unlock state. A click opens the dungeon popup, whose confirm
 * callback redraws the icon as selected. ChangeIcon and OnClick rely on setupIcon having stored
 * dungeonID and the sprite names first.
 */
using UnityEngine;


public class DungeonIcon : MonoBehaviour {
	
	private BuyUnit buyUnit;
	private int unlockPrice;
	private UserProfileManager userProfileMgr;
	private bool comingSoon = false;
	private string iconOnSpriteName = string.Empty;
	private string iconOffSpriteName = string.Empty;
	private int dungeonID = 1;
	
	public UISprite iconImage;
	public UISprite glowImage;
	public UISprite lockImage;
	public UILabel nameLabel;
	
	
	// Use this for initialization
	void Start () {
		userProfileMgr = Manager.UserProfileManager;
		
	}
	
	public void setupIcon(Definition def, int dIndex){
		
		// Checked first so bool.Parse only runs when the definition carries the attribute;
		// otherwise comingSoon keeps its current value.
		if( def.AttributeMap["ComingSoon"] != null) {
			comingSoon = bool.Parse(def.GetAttributeValue("ComingSoon"));
		}
		
		// Enum.Parse and int.Parse throw if the attribute text is not a BuyUnit name or an
		// integer.
		buyUnit = ( BuyUnit) System.Enum.Parse(typeof(BuyUnit), def.GetAttributeValue("buyUnit"));
		unlockPrice = int.Parse (def.GetAttributeValue("unlockPrice"));
		
		nameLabel.text = Localization.instance.Get(def.GetAttributeValue("nameKey"));
		iconOnSpriteName = def.GetAttributeValue("icon_on");
		iconOffSpriteName = def.GetAttributeValue("icon_off");
		
		iconImage.spriteName = this.iconOnSpriteName;

		dungeonID = def.Id;

		userProfileMgr = Manager.UserProfileManager;
	}
	
	public void ChangeIcon(bool isSelected, bool isFutureDungeon){
		
		UIImageButton button = GetComponent<UIImageButton>();
		
		bool islocked = !Manager.UserProfileManager.GetSelectedProfile().IsDungeonUnlocked(dungeonID);

		// Coming-soon icons ignore selection and lock state: they are drawn with the on sprite and
		// are never clickable.
		if(comingSoon){
			glowImage.enabled = false;
			collider.enabled = false;
			lockImage.enabled = false;
			button.enabled = false;
			
			iconImage.spriteName = this.iconOnSpriteName;
			return;
		}
		
		if(isSelected){
			glowImage.enabled = true;
			// A selected locked dungeon stays clickable so OnClick can open the buy popup; once it
			// is unlocked, the collider and button are switched off.
			collider.enabled = islocked;
			button.enabled = islocked;
			lockImage.enabled = islocked;

			if(islocked){
				button.normalSprite = iconOffSpriteName;
				button.hoverSprite = iconOnSpriteName;
				button.pressedSprite = iconOnSpriteName;
				iconImage.spriteName = this.iconOffSpriteName;
			}else{				
				iconImage.spriteName = this.iconOnSpriteName;
			}
			
		}else{
			

			// Unselected icons are never clickable; the lock shows for locked dungeons and for any
			// flagged as future.
			lockImage.enabled = islocked || isFutureDungeon;
			glowImage.enabled = false;
			collider.enabled = false;
			button.enabled = false;
			
			iconImage.spriteName = this.iconOffSpriteName;
		}
	}
	
	
	public void OnClick(){
		
		string confirmKey = ((int)PopupType.Dungeon).ToString();
		Definition indicatorDef = Manager.DungeonConfig.getDungeonSetting(this.dungeonID);
		// Replaces the key on the definition returned by the dungeon config, so every later reader
		// of that definition sees the dungeon popup's key.
		indicatorDef.Key = confirmKey;
		Manager.PopupManager.ShowPopup(ConfirmBuy, indicatorDef);
		return;
	}
	
	public void ConfirmBuy(PopupResponse response){
		if(response == PopupResponse.Confirm){
			// ChangeIcon re-reads the unlock state, so the icon reflects whatever the profile
			// holds after the popup.
			this.ChangeIcon(true, false);
		}
	}
}
