/*
 * Runs the in-match item slot buttons and the item-use handshake between a PVP host and client.
 * Each fixed step lowers a cooldown shared by all buttons, then enables or disables each button
 * from that cooldown and the profile's stock. Buttons call PressedItemButton. In non-PVP modes the
 * item is used at once, a PVP host uses it and then sends a request, and a PVP client only sends a
 * request and waits. The request and response handlers are subscribed in OnEnter for PVP and
 * removed in OnExit, which also detaches and disarms every button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using System;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategoryAttribute(ActionCategory.Math)]
	[TooltipAttribute("Control a character.")]
	public class ItemControl : FsmStateAction
	{
		[TooltipAttribute("Item Manager")]
		[RequiredFieldAttribute]
		[CheckForComponentAttribute(typeof(ItemManager))]
		public FsmOwnerDefault itemMgrObject;
		
		private UserProfile userProfile;
		
		private ItemManager itemManager;
		/// <summary>
		/// A single cooldown shared by all item buttons: any accepted use sets it to
		/// itemCoolDownLimit, and every button stays unusable until it is back at zero.
		/// </summary>
		private float	itemCoolDown = 0;
		private float	itemCoolDownLimit;
		public float ItemCoolDown{get{return itemCoolDown;}set{itemCoolDown = value;}}
		
		private SlotItemButton[]	itemButtons;
		
		/// <summary>
		/// Set on a PVP client while its request awaits the host's reply. Further presses are
		/// ignored until a well-formed response clears it.
		/// </summary>
		private bool waitingResponse = false;
		
		public override void Reset()
		{
			itemMgrObject = null;
			itemCoolDown = 0;
		}
		
		public override void OnFixedUpdate()
		{
			// Clamped at zero, so ValidToUseItem's "<= 0" test passes again once the 3-second
			// limit has run down.
			itemCoolDown = Math.Max(itemCoolDown - Time.deltaTime,0);
			UpdateItemButton();
		}
		
		private void UpdateItemButton()
		{
			List<SlotItemButton> itemButtonList = new List<SlotItemButton>(itemButtons);
			
			for(int i = 0; i < itemButtonList.Count; i++)
			{
				// A button is enabled only when its fill is not running and its item passes
				// ValidToUseItem; otherwise pressing is also blocked.
				if(!itemButtonList[i].FilledButton.filling && ValidToUseItem(itemButtons[i].ItemKey))
				{
					itemButtonList[i].DisableButton(false);
				}else{
					itemButtonList[i].FilledButton.allowPress = false;
					itemButtonList[i].DisableButton(true);
				}
			}
		}
		
		
		public override void OnEnter()
		{
			GameObject item = Fsm.GetOwnerDefaultTarget(itemMgrObject);
			itemManager = item.GetComponent<ItemManager>();
			userProfile = Manager.UserProfileManager.GetSelectedProfile();
			itemCoolDownLimit = 3;
			itemButtons = GameObject.Find("ItemControl").GetComponentsInChildren<SlotItemButton>();
			// Sorting gives the same order ItemSetup used to assign items, so index i refers to
			// the same slot in both actions.
			System.Array.Sort(itemButtons);
			for(int i = 0;i < itemButtons.Length;i++)
			{
				itemButtons[i].ItemControl = this;
				itemButtons[i].FilledButton.AllowPress = false;
			}
			
			// The handlers are subscribed only in PVP; OnExit unsubscribes them.
			if(userProfile.GameMode == GamePlayMode.PVP)
			{
				Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestUseItem;
				Manager.PhotonNetworkManager.CustomEventHandler += HandleResponseUseItem;
			}
		}
		
		public override void OnExit()
		{
			for(int i = 0;i < itemButtons.Length;i++)
			{
				itemButtons[i].ItemControl = null;
				itemButtons[i].FilledButton.AllowPress = false;
				itemButtons[i].FilledButton.TriggerButton(false);
			}
			Manager.PhotonNetworkManager.CustomEventHandler -= HandleRequestUseItem;
			Manager.PhotonNetworkManager.CustomEventHandler -= HandleResponseUseItem;
		}
		
		public bool ValidToUseItem(string itemKey)
		{
			// Both the cooldown and the stock must allow the use. A key missing from InGameItemQty
			// makes the dictionary indexer throw rather than return false.
			if(itemCoolDown <= 0 && userProfile.InGameItemQty[itemKey] > 0)
			{
				return true;
			}else{
				return false;
			}
		}
		
		/// <summary>
		/// Returns true only when the item was used locally in this call. A PVP client always gets
		/// false, because its use happens later in HandleResponseUseItem.
		/// </summary>
		public bool PressedItemButton(string itemKey)
		{
			bool validToUse = false;
			if(ValidToUseItem(itemKey))
			{

				if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP) 
				{
					if(Manager.PhotonNetworkManager.IsHost())
					{
						// The host uses the item first and tells the other side only when that use
						// succeeded.
						if(UseSlotItem(itemKey, Utils.Hash(
								ItemArgsKey.EventSender,EventSender.Host)))
						{
							validToUse = true;
							SendRequestUseItem(EventSender.Host,itemKey);
						}
					}
					else
					{
						if(!waitingResponse)
						{
							SendRequestUseItem(EventSender.Client,itemKey);
							waitingResponse = true;
							validToUse = false;

						}
					}
				}else{
					
					validToUse = UseSlotItem(itemKey, Utils.Hash(
					ItemArgsKey.EventSender,EventSender.Host));
				}
				
				return validToUse;
			}
			return validToUse;
		}
		
		public bool UseSlotItem(string itemKey)
		{
			return UseSlotItem(itemKey, new Hashtable());
		}
		
		/// <summary>
		/// Only a use accepted by the ItemManager starts the shared cooldown.
		/// </summary>
		public bool UseSlotItem(string itemKey, Hashtable hashTable)
		{

			if(itemManager.UseSlotItem(itemKey,hashTable))
			{
				itemCoolDown = itemCoolDownLimit;
				userProfile.InGameItemQty[itemKey] = Mathf.Max(0, userProfile.InGameItemQty[itemKey]--);
				return true;
			}
			return false;
		}
		
		public void SendRequestUseItem(EventSender sender, string itemKey)
		{
			Hashtable requestValue = new Hashtable();
			requestValue.Add(ParamKeyBasic.Sender,sender);

			requestValue.Add(ParamKeyUseItem.ItemKey,itemKey);
				
			Manager.RequestManager.SendRequestUseItem(requestValue);
		}
		
		/// <summary>
		/// Both handlers share one event, so each filters by its request or response code first.
		/// This one also ignores tables that lack a sender or carry an unknown item key.
		/// </summary>
		public void HandleRequestUseItem(byte eventCode, Hashtable evData) 
		{
			if(!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.UseItem,evData))
			{
				return;
			}
			if(!evData.Contains((int)ParamKeyBasic.Sender) || !evData.Contains((int)ParamKeyUseItem.ItemKey))
			{
				Debug.Log("Require ParamKeyUseItem not found");
				return;
			}

			
			string itemKey = evData[(int)ParamKeyUseItem.ItemKey] as string;
			if(itemKey == null || !Manager.UserProfileManager.GetSelectedProfile().InGameItemQty.ContainsKey(itemKey))
			{
				Debug.Log("Unknown item key in ParamKeyUseItem");
				return;
			}
			bool validToUse = false;
			// The count is raised by one before the use and lowered back only when the use fails.
			Manager.UserProfileManager.GetSelectedProfile().InGameItemQty[itemKey]++;
			// A request from the host just replays the host's use on this side. A request from the
			// client is validated here and answered with a response.
			if((int)evData[(int)ParamKeyBasic.Sender] == (int)EventSender.Host)
			{
				validToUse = itemManager.UseSlotItem(itemKey, Utils.Hash(ItemArgsKey.EventSender,EventSender.Host));
			}else{
				validToUse = itemManager.UseSlotItem(itemKey, Utils.Hash(ItemArgsKey.EventSender,EventSender.Client));
				Hashtable responseValue = evData;
				// The incoming table, without its event code, is reused as the response: the sender
				// becomes Host and the validity flag is added.
				responseValue.Remove((int)ParamKeyBasic.EventCode);
				responseValue[(int)ParamKeyBasic.Sender] = EventSender.Host;
				responseValue.Add(ParamKeyUseItem.ValidToUse,validToUse);
				
				Manager.ResponseManager.SendResponseUseItem(responseValue);
			}

			if(!validToUse)
			{
				Manager.UserProfileManager.GetSelectedProfile().InGameItemQty[itemKey]--;
			}
		}
		
		/// <summary>
		/// Applies the host's verdict on this client's request. An accepted use is replayed with
		/// Client as the sender. Each button for that key then starts its group fill for the
		/// cooldown and shows the stored count. It is disabled and dropped from its cooldown group
		/// once the count is zero or less.
		/// </summary>
		public void HandleResponseUseItem(byte eventCode, Hashtable evData) 
		{
			if(!Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.UseItem,evData))
			{
				return;
			}
			if(!evData.Contains((int)ParamKeyBasic.Sender) || !evData.Contains((int)ParamKeyUseItem.ValidToUse) || 
				!evData.Contains((int)ParamKeyUseItem.ItemKey))
			{
				Debug.Log("Require ParamKeyUseItem not found");
				return;
			}
			waitingResponse = false;
			string itemKey = evData[(int)ParamKeyUseItem.ItemKey] as string;
			if(itemKey == null || !userProfile.InGameItemQty.ContainsKey(itemKey))
			{
				Debug.Log("Unknown item key in ParamKeyUseItem");
				return;
			}
			bool validToUse = (bool)evData[(int)ParamKeyUseItem.ValidToUse];
			
			if (validToUse)
			{
				itemManager.UseSlotItem(itemKey,Utils.Hash(
					ItemArgsKey.EventSender,EventSender.Client));
				foreach(SlotItemButton itemButton in itemButtons)
				{
					if(itemButton.ItemKey == itemKey)
					{
						
						itemCoolDown = itemCoolDownLimit;
						userProfile.InGameItemQty[itemKey] = Mathf.Max(0, userProfile.InGameItemQty[itemKey]--);
						itemButton.FilledButton.TriggerGroupButton(true);
						itemButton.FilledButton.SetGroupFillDuration(itemCoolDown);
						itemButton.FilledButton.Label.text = userProfile.InGameItemQty[itemKey].ToString();
						if(userProfile.InGameItemQty[itemKey] <= 0)
						{
							itemButton.DisableButton(true);
							itemButton.FilledButton.RemoveButtonInCoolDownGroup(itemButton.FilledButton);
						}
					}
				}
			}
		}
	}
}
