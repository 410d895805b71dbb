/*
 * Assigns the profile's selected special attacks to the sorted skill buttons under "SkillControl"
 * when the state is entered. Button i gets the i-th SP definition together with its index, and
 * buttons beyond the selection are locked. For example, 2 selected SPs and 4 buttons lock buttons
 * 2 and 3.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[TooltipAttribute("Setup Skill UI")]
	[ActionCategoryAttribute("Game Logic - Main Game")]
	public class SkillSetup : FsmStateAction 
	{
		public SkillSetup()
		{
		}

		public override void OnEnter()
		{
			UserProfileManager upMgr = Manager.UserProfileManager;
			SpecialAttackConfiguration spConfig = Manager.SpConfig;
		
			UserProfile userProfile = upMgr.GetSelectedProfile();
		
			SkillButton[] skillButtons = GameObject.Find("SkillControl").GetComponentsInChildren<SkillButton>();
			System.Array.Sort(skillButtons);
			List<string> spList = userProfile.SelectedSP;
			for(int i = 0;i<skillButtons.Length;i++)
			{
				if(i < spList.Count)
				{
					Definition spDef = spConfig.GetDefinitionByInternalKey(spList[i]);
					skillButtons[i].SetupButton(spDef, i);	
				}else{
					skillButtons[i].LockButton();
				}
			}
			Debug.Log("Finish load SkillSetup ");
		}
	}
}
