/*
 * Assigns items to the sorted slot buttons under "ItemControl" when the state is entered. Button i
 * gets the definition for the i-th key of the profile's slot list for the current mode. Any button
 * past the end of the list is locked.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[TooltipAttribute("Setup Item UI")]
	[ActionCategoryAttribute("Game Logic - Main Game")]
	public class ItemSetup : FsmStateAction 
	{
		public ItemSetup()
		{
		}
		public override void Reset()
		{
		
		}
		public override void OnEnter()
		{
			UserProfileManager UpMgr = Manager.UserProfileManager;
			ItemConfiguration itemConfig = Manager.ItemConfig;
		
			SlotItemButton[] itemButtons = GameObject.Find("ItemControl").GetComponentsInChildren<SlotItemButton>();
		
			System.Array.Sort(itemButtons);
		
			UserProfile userProfile = UpMgr.GetSelectedProfile();
			GamePlayMode gameMode = userProfile.GameMode;
		
			// Index 0 is the PVE list, and index 1 serves every other mode.
			List<string> availableItemList = userProfile.SlotItemKey[(gameMode == GamePlayMode.PVE)?0:1];
			System.Array.Sort(itemButtons);
			for(int i = 0; i < itemButtons.Length; i++)
			{
				if(availableItemList.Count > i)
				{
					Definition itemDef = itemConfig.GetDefinitionByInternalKey(availableItemList[i]);
					itemButtons[i].SetupButton(itemDef);		
				}else{
					itemButtons[i].LockButton();
				}
			}
			Debug.Log("Finish load ItemSetup ");
		}
	}
}
