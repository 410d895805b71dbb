/*
 * On entering its state, this locks every item, skill and summon button found under the scene
 * objects ItemControl, SkillControl, AutoHero and SummonControl. It then resets the MP generator
 * held by the owner's TutorialObjectCollector. Each lookup result is used without a null check, so
 * the scene must contain all four objects and the owner must carry the collector.
 */
namespace HutongGames.PlayMaker.Actions
{
	using UnityEngine;

	[ActionCategory("Game Logic - Tutorial"), Tooltip("Setup Tutorial")]
	public class TutorialSetup : FsmStateAction
	{
		public const string TUTORIAL_ALLY_KEY = "G01";
		public const string TUTORIAL_HERO01_SKILL_KEY = "HEROSP01";
		public const string TUTORIAL_HERO02_SKILL_KEY = "HEROSP05";
		public const string TUTORIAL_HERO03_SKILL_KEY = "HEROSP09";
		public FsmOwnerDefault ownerDefault;
		public bool lockAll;
		
		private UserProfile userProfile;
			
		public override void OnEnter()
		{
			userProfile = Manager.UserProfileManager.GetSelectedProfile();
			
			setupItem();
			setupSkill();
			setupSummon();
			
			GameObject go = Fsm.GetOwnerDefaultTarget(ownerDefault);
			TutorialObjectCollector collector = go.GetComponent<TutorialObjectCollector>();
			collector.mpGenerator.CurrentMPLevel = 0;
			collector.mpGenerator.RequireMP = 30;
		}
		
		private void setupItem() {
			SlotItemButton[] items = GameObject.Find("ItemControl").GetComponentsInChildren<SlotItemButton>();
			for(int i = 0; i<items.Length; i++) {
				items[i].LockButton();
			}
		}
		
		private void setupSkill() {
			SkillButton[] skills = GameObject.Find("SkillControl").GetComponentsInChildren<SkillButton>();
			for(int i = 0; i<skills.Length; i++) {
				skills[i].LockButton();
			}
		}
		
		private void setupSummon() {
			AutoHeroSummonButton[] autoSummons = GameObject.Find("AutoHero").GetComponentsInChildren<AutoHeroSummonButton>();
			SummonButton[] summons = GameObject.Find("SummonControl").GetComponentsInChildren<SummonButton>();
			
			// The list is typed as SummonButton, so the auto-summon buttons (a SummonButton
			// subtype) and the regular summon buttons go through one loop, auto-summon ones first.
			System.Collections.Generic.List<SummonButton> list = new System.Collections.Generic.List<SummonButton>(autoSummons);
			list.AddRange(summons);
			
			for(int i = 0; i<list.Count; i++) {
				// Besides LockButton, the component and its collider are disabled, so the button
				// gets no Update calls and no clicks until both are turned back on.
				list[i].summonIndex = -1;
				list[i].LockButton();
				
				// Disable All
				list[i].enabled = false;	
				list[i].collider.enabled = false;
			}
		}
		
	}
}
