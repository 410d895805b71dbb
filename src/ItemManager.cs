/*
 * Turns activated items into Item components on a shared ActivitedItem object and fires their
 * effects. Awake attaches one component per before-game item the profile activated and spends one
 * of each from the profile's before-game stock. RefreshItemDict then groups the components on that
 * object by the event named in their eventTime attribute. ItemEventListener forwards each game
 * event to the components registered for it, while UseSlotItem and TriggerItemEffect attach and
 * trigger an item at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class ItemManager : MonoBehaviour
{
	private ItemConfiguration itemConfig;
	/// <summary>
	/// Components grouped by the game event that triggers them; left empty in tutorial and PVP
	/// modes, so no before-game effects fire there.
	/// </summary>
	private Dictionary<GameEventType, List<Item>> activitedItemDict;
	/// <summary>
	/// The profile's in-game item stock as returned at Awake; UseSlotItem decrements entries in it.
	/// </summary>
	private Dictionary<string, int> slotItemQty;
	
	private GameObject itemParentObject; 
	
	private int collectedCoin;
	private UserProfile userProfile;
	private List<string> activitedBuffKeys;
	
	//for tutorial
	public bool tutorialMode = false;
	
	public int CollectedCoin {
		get {
			return collectedCoin;
		}
		set {
			collectedCoin = value;
		}
	}
	
	public List<string> ActivitedBuffKeys {
		get {
			return activitedBuffKeys;
		}
	}
	
	//----------------------------------------------
	public void Awake () 
	{
		itemConfig = Manager.ItemConfig;
		collectedCoin = 0;
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		activitedBuffKeys = new List<string>();
		
		//for tutorial
		if(tutorialMode) {
			activitedBuffKeys.Add("CI06_SuperArmorPotion");
		}
		
		// Reuses an existing ActivitedItem object in the scene; otherwise creates one under this
		// manager.
		if (itemParentObject == null) {
			itemParentObject = GameObject.Find("ActivitedItem");
			if (itemParentObject == null) {
				itemParentObject = new GameObject("ActivitedItem");
				itemParentObject.transform.parent = this.transform;
			}
		}	
		
		slotItemQty = userProfile.InGameItemQty;
		
		try {
			List<string> activitedItem = userProfile.ActivatedItem;
			for (int i=0; i<activitedItem.Count; i++)
			{
				Definition def = itemConfig.GetDefinitionByInternalKey(activitedItem[i]);
				string typeName = def.GetAttributeValue("itemType");
				ItemType itemType = (ItemType)Enum.Parse(typeof(ItemType), typeName); 
				
				// Only before-game items are attached here. The component class is the key's
				// second underscore part, so CI06_SuperArmorPotion gives SuperArmorPotion, unless
				// the itemClass attribute names another.
				if (itemType == ItemType.BeforeGame) {
					string[] keys = activitedItem[i].Split('_');
					string itemClass = keys[1];
					
					if (def.AttributeMap.ContainsKey("itemClass")) {
						itemClass = (string)def.AttributeMap["itemClass"];
					}
					
					Item item = (Item)itemParentObject.AddComponent( System.Type.GetType(itemClass) );
					item.ItemDef = def; 
					
					userProfile.BeforeGameItemQty[def.Key]--;
				}
			}
			userProfile.SaveBeforeGameItemQty();
		}
		catch (Exception e) {
			// Any failure, such as a key without an underscore or an unknown type, stops the loop;
			// items already processed keep their in-memory decrement, but the save is skipped.
			Debug.Log("** EXCEPTION " + e.Message);
		}
		
		RefreshItemDict();
	}

	//----------------------------------------------
	public void RefreshItemDict() 
	{
		// Rebuilt from scratch on each call, from every Item component on the parent object.
		activitedItemDict = new Dictionary<GameEventType, List<Item>>();
		if ( tutorialMode || 
			 userProfile.GameMode == GamePlayMode.PVP ||
			 userProfile.GameMode == GamePlayMode.FakePVP)
		{
			return;
		}
		
		Item[] items = itemParentObject.GetComponents<Item>();
		for (int i=0; i<items.Length; i++) 
		{
			// eventTime must be a GameEventType name, or Enum.Parse throws.
			GameEventType itemEvent = (GameEventType)Enum.Parse(typeof(GameEventType), items[i].ItemDef.GetAttributeValue("eventTime")); 
			List<Item> itemEventList = null;
			if (!activitedItemDict.TryGetValue(itemEvent, out itemEventList)) {
				itemEventList = new List<Item>();
				itemEventList.Add(items[i]);
				activitedItemDict.Add(itemEvent, itemEventList);
			}
			else {
				itemEventList.Add(items[i]);
				activitedItemDict[itemEvent] = itemEventList;
			}	
			
			// Each grouped item is recorded as an active buff and removed from the profile's
			// activated list.
			activitedBuffKeys.Add(items[i].ItemDef.Key);
			userProfile.ActivatedItem.Remove(items[i].ItemDef.Key);
		}
	}	
	
	//----------------------------------------------
	public void ItemEventListener(GameEventType eventType, object sender, Hashtable args) 
	{
		try 
		{
			List<Item> eventList = null;
			// Events with no registered items do nothing; an exception from one item stops the
			// remaining items for that event.
			if (activitedItemDict.TryGetValue(eventType, out eventList)) {
				foreach (Item item in eventList) {
					item.TriggerEffect(eventType, args);
				}
			}
		}
		catch (Exception e) {
			Debug.Log("** EXCEPTION " + e.Message + ", eventType : " + eventType);	
		}
	}

	//----------------------------------------------
	public bool UseSlotItem(string key) 
	{
		return UseSlotItem(key, new Hashtable());
	}
	
	//----------------------------------------------
	public bool UseSlotItem(string key, Hashtable hashTable) 
	{
		Definition itemDef = itemConfig.GetDefinitionByInternalKey(key);
		Item item = null;
		
		// Refuses when the stock for the key is 0 or below; a key missing from the stock throws.
		if(slotItemQty[itemDef.Key] - 1 < 0) { 
			return false; 
		}
		
		string[] keys = key.Split('_');
		string itemClass = keys[1];
		
		if (itemDef.AttributeMap.ContainsKey("itemClass")) {
			itemClass = (string)itemDef.AttributeMap["itemClass"];
		}	
		
		// The component stays attached even when TriggerEffect returns false; only a successful
		// trigger spends one from the stock.
		item = (Item)itemParentObject.AddComponent( System.Type.GetType(itemClass) );
		item.ItemDef = itemDef;
		
		if (item.TriggerEffect(GameEventType.PlayerPressItem, hashTable)) {
			slotItemQty[itemDef.Key] --;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Attaches and triggers an item the same way as UseSlotItem, but never checks or spends stock.
	/// </summary>
	public bool TriggerItemEffect(string key){
		
		Debug.Log("TriggerItemEffect:" + key);
		
		Definition itemDef = itemConfig.GetDefinitionByInternalKey(key);
		Item item = null;
		
		
		string[] keys = key.Split('_');
		string itemClass = keys[1];
		
		if (itemDef.AttributeMap.ContainsKey("itemClass")) {
			itemClass = (string)itemDef.AttributeMap["itemClass"];
		}	
		
		item = (Item)itemParentObject.AddComponent( System.Type.GetType(itemClass) );
		item.ItemDef = itemDef;
		
		if (item.TriggerEffect(GameEventType.PlayerPressItem, new Hashtable())) {
			
			return true;
		}
		
		return false;
		
	}

	
}
