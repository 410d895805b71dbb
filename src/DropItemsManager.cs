/*
 * Decides what loot a defeated character leaves, spawns it as physics item objects, and tallies
 * what the player picks up. Start must run before DropItem, because it reads the per-level caps
 * (scaled by replay factors) and zeroes the counters that DropItem checks. When not replaying,
 * DropItem first spawns each item whose chance is 1 or more, provided the character has a basic
 * item table. Otherwise it rolls one basic item, falling back to a consumable roll when that item
 * is absent or over its cap. StartDropItem loads a prefab through LoadItemResource, and CloneItem
 * spreads copies over time, each wired to ItemPicked, whose totals SavePickedItem and
 * SavePickedCoins later add to the selected profile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class DropItemsManager : MonoBehaviour
{
	//----------------- Constant  ---------------------
	private const string RESOURCE_ITEM_DIR = "Item/";
	private const string KEY_COINS_LIMIT = "coinsLimit";
	private const string KEY_GEMS_LIMIT = "gemsLimit";
	private const string KEY_MP_LIMIT = "mpLimit";
	private const string KEY_CI_ITEM_LIMIT = "dropItemLimit";
	private const string KEY_ITEM_PROB = "prob";
	private const string KEY_ITEM_QTY = "quantity";
	private const int DROP_ROUND = 1;
	//-------------------------------------------------
	
	private Hero hero;
	private ItemConfiguration itemConfig;
	private LevelConfiguration levelConfig;
	private EnvManager envManager;
	
	private LevelDefinition levelDef;
	
	/// <summary>
	/// Counts how many of each consumable (non-basic) item key have dropped this level; ValidToDrop
	/// compares it with the level's LimitedItem quantities. Forced drops are not counted.
	/// </summary>
	private Dictionary<string, int> dropItemSummary;
	/// <summary>
	/// Keys of picked items other than coins and gems, one entry per pickup so duplicates are kept;
	/// SavePickedItem and GetPickedItemIcons read it.
	/// </summary>
	private List<string> pickedList;
	/// <summary>
	/// When true, every copy spawned by CloneItem is sent straight to the hero instead of waiting
	/// to be touched.
	/// </summary>
	private bool autoCollect;
	
	/// <summary>
	/// Extra passes RandomItem makes over the consumable table; it loops while the pass index is
	/// below 1 + this value, so 0 gives one pass and 1.5 gives three.
	/// </summary>
	private float bonusRound = 0.0f; 

	
	//=============================================
	private float bonusRate = 1f;
	/// <summary>
	/// Running totals per cap key: a basic item adds its whole quantity, and a consumable adds one
	/// to the dropItemLimit entry.
	/// </summary>
	private Dictionary<string, int> dropCounter;
	/// <summary>
	/// Caps for Coins, Gems, MP and all consumables together, built in Start; a basic item key
	/// other than those three has no entry here, and indexing it throws.
	/// </summary>
	private Dictionary<string, int> dropLimit;
	
	private int collectedCoins;
	private int collectedGems;
	
	private bool loop = false;
	
	public List<string> PickedList {
		get {
			return pickedList;
		}
	}
	
	public int CollectedCoins {
		get {
			return collectedCoins;
		}
	}

	public int CollectedGems {
		get {
			return collectedGems;
		}
	}
	
	public float BonusRound {
		get {
			return bonusRound;
		}
		set {
			bonusRound = value;
		}
	}
	
	public bool AutoCollect {
		get {
			return autoCollect;
		}
		set {
			autoCollect = value;
		}
	}
	
	public void Start ()
	{
		itemConfig = Manager.ItemConfig;
		levelConfig = Manager.LevelConfig;
		envManager = gameObject.GetComponent<EnvManager>();
		LevelDefinition currentLevelDef = Manager.LevelConfig.GetLevel(LevelManager.CurrentLevel);
		// bonusRate is only overwritten when the level setting exists, and it is parsed with the
		// invariant culture so a decimal point works on any locale.
		if (currentLevelDef.LevelSetting.ContainsKey("bonusRate"))
			bonusRate = float.Parse(currentLevelDef.LevelSetting["bonusRate"], CultureInfo.InvariantCulture);
		
		// The hero may already be set; otherwise it comes from the UnitManager on this same
		// object, so that component must be present.
		if (hero == null) {
			UnitManager unitManager = gameObject.GetComponent<UnitManager>();
			hero = unitManager.SummonedHero;
		}
		
		levelDef = levelConfig.GetLevel(LevelManager.CurrentLevel);
		
		dropLimit = new Dictionary<string, int>();
		
		
		//load ItemDropLimitFactor
		float coinsLimitFactor 	= 1f;
		float gemsLimitFactor 	= 1f;
		float mpLimitFactor 	= 1f;
		float itemsLimitFactor 	= 1f;		
		Definition game = Manager.GameConfig.GetDefinitionByInternalKey("game");
		// Replays scale each cap by its factor from the game definition; otherwise every factor
		// stays 1.
		if(Manager.UserProfileManager.GetSelectedProfile().IsReplay()){
			coinsLimitFactor 	= float.Parse((string)game.AttributeMap["coinsLimitReplayFactor"], CultureInfo.InvariantCulture);
			gemsLimitFactor 	= float.Parse((string)game.AttributeMap["gemsLimitReplayFactor"], CultureInfo.InvariantCulture);
			mpLimitFactor		= float.Parse((string)game.AttributeMap["mpLimitReplayFactor"], CultureInfo.InvariantCulture);
			itemsLimitFactor 	= float.Parse((string)game.AttributeMap["itemsLimitReplayFactor"], CultureInfo.InvariantCulture);
		}
			
		// The product is cast to int, which truncates: a coinsLimit of 25 with a factor of 0.5
		// gives 12.
		dropLimit.Add("Coins", (int)(int.Parse(levelDef.LevelSetting[KEY_COINS_LIMIT]) * coinsLimitFactor));
		dropLimit.Add("Gems", (int)(int.Parse(levelDef.LevelSetting[KEY_GEMS_LIMIT]) * gemsLimitFactor));
		dropLimit.Add("MP", (int)(int.Parse(levelDef.LevelSetting[KEY_MP_LIMIT]) * mpLimitFactor)); 
		dropLimit.Add(KEY_CI_ITEM_LIMIT, (int)(int.Parse(levelDef.LevelSetting[KEY_CI_ITEM_LIMIT]) * itemsLimitFactor));
		
		// Every cap key starts at zero so the limit checks in DropItem can index them directly.
		dropCounter = new Dictionary<string, int>();
		dropCounter.Add("Coins", 0);
		dropCounter.Add("Gems", 0);
		dropCounter.Add("MP", 0);
		dropCounter.Add(KEY_CI_ITEM_LIMIT, 0);
				
		dropItemSummary = new Dictionary<string, int>();
		pickedList = new List<string>();
	}
	
	/// <summary>
	/// Drop the item.
	/// </summary>
	/// <param name='sender'>
	/// destroyed character
	/// </param>
	public void DropItem(object sender)
	{
		bool hasForceDrop = false;
		string dropItemKey = null;
		// Anything that is not a Character, including null, drops nothing.
		if (sender is Character && sender != null)
		{
			Character deadChar = (Character)sender;
			
			Dictionary<string, float> droppableItem = new Dictionary<string, float>();
			if (deadChar != null && deadChar.ItemList != null)
				droppableItem = deadChar.ItemList;
				
			//check force drop item first, if prob = 1
			if(Manager.UserProfileManager.GetSelectedProfile().IsReplay()){
				hasForceDrop = false;
			}else{
				hasForceDrop = ProcessForceDrop(deadChar);
			}
			
			//1. drop basic item
			if (hasForceDrop == false)
			{
				dropItemKey = RandomBasicItem(deadChar);
				// The rolled basic item is discarded if its full quantity would push the counter
				// past the cap: with a cap of 10, a counter of 8 and a quantity of 3, 10 < 11, so
				// it is discarded.
				if (dropItemKey != null && 
					(dropLimit[dropItemKey] < (dropCounter[dropItemKey]+int.Parse( deadChar.BasicItemDict[dropItemKey][KEY_ITEM_QTY]) )) )
				{
					dropItemKey = null;
						
				}
				
				// A consumable is rolled only when no basic item survived and fewer consumables
				// than their shared cap have dropped.
				if (dropItemKey == null && 
					dropLimit[KEY_CI_ITEM_LIMIT] > dropCounter[KEY_CI_ITEM_LIMIT])
					dropItemKey = RandomItem(droppableItem);
				
				if (dropItemKey == null)
					return;
				
				// isBasicItem decides whether the drop counts against its own cap and spawns one
				// copy per unit, or counts as a single consumable.
				StartDropItem(deadChar, dropItemKey, deadChar.BasicItemDict != null && deadChar.BasicItemDict.ContainsKey(dropItemKey), false); 
				
			}
		}
	}
	
	//----------------------------------------------
	private void StartDropItem(Character deadChar, string dropItemKey, bool isBasicItem, bool isForceDrop) 
	{
		try 
		{
			Definition itemDef = itemConfig.GetDefinitionByInternalKey(dropItemKey);
			
			// Coins pick one of three prefabs by amount: the quantity is divided by 200 as
			// integers, capped at 2 and offset by 1, so 150 gives coin1, 250 gives coin2, and 400
			// or more gives coin3. The name is written into resourceName, which LoadItemResource
			// prefers.
			if (dropItemKey == "Coins") {
				int coinVal = int.Parse(deadChar.BasicItemDict[dropItemKey][KEY_ITEM_QTY]);
				coinVal = Mathf.Min(Mathf.CeilToInt(coinVal/200), 2) + 1;
				itemDef.AttributeMap["resourceName"] = "coin" + coinVal;
			}
			
			// Consumables spawn one object; basic items spawn one object per unit of quantity,
			// each with an affectedValue of 1.
			int times = 1;
			
			if (isBasicItem)
			{
				times = int.Parse(deadChar.BasicItemDict[itemDef.Key][KEY_ITEM_QTY]);
				itemDef.AttributeMap["affectedValue"] = "1";
				
				// Forced drops are not counted, so they never use up the caps that the random roll
				// checks.
				if(!isForceDrop)
					dropCounter[itemDef.Key] += times;
			}
			else
			{
				if(!isForceDrop)
				{
					dropCounter[KEY_CI_ITEM_LIMIT]++;
					if (dropItemSummary.ContainsKey(dropItemKey)) {
						dropItemSummary[dropItemKey] ++;
					} 
					else {
						dropItemSummary.Add(dropItemKey, 1);
					}
				}
			}
			
			GameObject itemInstance = LoadItemResource(null, itemDef); 
			if (itemInstance != null)
			{
				itemInstance.transform.position = deadChar.transform.position;
				
				Vector3 finalPos = deadChar.transform.position;
				// The landing point is raised to at least 0.41 on y.
				finalPos.y = Mathf.Max(finalPos.y, 0.41000003f);
				
				// The loaded instance becomes the template that CloneItem copies and then
				// destroys.
				StartCoroutine(CloneItem(itemInstance, itemDef, finalPos, times)); 
				
				Debug.Log("drop item : " + itemInstance.name);
			}
			else { 
				Debug.Log("Fail to load drop item resource, " + itemDef.Key);
			}
			
		}
		catch (Exception e) {
			// Any failure, such as a missing quantity entry or definition, is logged and the drop
			// is abandoned.
			Debug.Log("Fail to load drop item  " + e.Message);
		}
	}//---
	
	//----------------------------------------------
	private System.Collections.IEnumerator CloneItem(GameObject itemInstance, 
													 Definition itemDef, 
													 Vector3 startPos, 
													 int times ) {
		// Spawns times copies of the template at startPos, spaced 0.5 / times seconds apart, so
		// the whole burst takes about half a second: 5 coins appear 0.1 s apart. The template is
		// hidden first and destroyed after the last copy, so it never appears itself.
		string itemName = itemInstance.name;
		GameObject sourceItem = itemInstance;
		
		sourceItem.gameObject.transform.position = startPos;
		sourceItem.gameObject.SetActiveRecursively(false);
		
		//--------------------
		int i = 0;
		while (i<times) {	
			yield return new WaitForSeconds(0.5f / times);
			
			GameObject cloneItem = LoadItemResource(sourceItem, itemDef); 
			// Each copy gets the template's name plus a three-digit index such as 000 or 001,
			// keeping names distinct.
			cloneItem.name =  itemName + i.ToString("000");
			cloneItem.transform.position = startPos;
			cloneItem.gameObject.SetActiveRecursively(true);
			
			// logic diff from input -> drop will auto collected   
			if (autoCollect) {
				// The hero is looked up again here because it may not have existed when Start ran.
				if (hero == null) {
					UnitManager unitManager = gameObject.GetComponent<UnitManager>();
					hero = unitManager.SummonedHero;
				}
				cloneItem.GetComponent<Item>().SentAutoCollect(hero, autoCollect);
		    }
			i++;
		}
		
		UnityEngine.Object.Destroy(sourceItem);
	}
	
	//----------------------------------------------
	private void ItemPicked(Item sender) 
	{
		// Handler added to every spawned item in LoadItemResource. Coin components add their value
		// to coins, the Gems key adds to gems, and every other key is queued once per pickup for
		// saving.
		if(sender.GetType() == typeof(Coins))
		{
			collectedCoins += (int)sender.affectedValue;
		}
		else
		{
			string itemKey = sender.ItemDef.Key;
			if (itemKey == "Gems") {
				collectedGems += (int)sender.affectedValue;
			}
			else {
				pickedList.Add(itemKey);
			}
		}
		
		UnityEngine.Debug.Log("ItemPicked " + sender.ItemDef.Key + " " + sender.affectedValue);
	}
	
	/// <summary>
	/// Spawns a fresh item from its prefab, with the same setup that dropped items get.
	/// </summary>
	public GameObject LoadItem(Definition itemDef)
	{
		return LoadItemResource(null, itemDef);
	}
	
	//----------------------------------------------
	public GameObject LoadItemResource(GameObject sourceObject, Definition itemDef)
	{
		// With a source object, the copy is made from it; without one, the prefab path is chosen
		// from the definition.
		GameObject itemInstance = sourceObject;
		string resourceKey = null;
		try
		{
			if (itemInstance == null)
			{
				resourceKey = RESOURCE_ITEM_DIR + itemDef.Key;
				// Prefab choice, in order: a hidden item (hidden set to anything but 0) uses BoxA;
				// a resourceName attribute names the prefab; otherwise a key with an underscore
				// uses its first part, so CI06_SuperArmorPotion loads Item/CI06; any other key
				// loads Item/ plus the key.
				if (itemDef.AttributeMap.ContainsKey("hidden") && (string)itemDef.AttributeMap["hidden"] != "0") {
					resourceKey = "Item/BoxA";
				}
				else if (itemDef.AttributeMap.ContainsKey("resourceName")) {
					resourceKey = RESOURCE_ITEM_DIR + itemDef.AttributeMap["resourceName"];
				}
				else {
					string[] keys = itemDef.Key.Split('_');
					if (keys.Length > 1) {
						resourceKey = RESOURCE_ITEM_DIR + keys[0];
					}
				}
				
				// If the prefab is not found, instantiating null throws, the catch below logs the
				// key, and the method returns null.
				itemInstance = (GameObject)GameObject.Instantiate(Resources.Load(resourceKey, typeof(GameObject)));
			}
			else {
				itemInstance = (GameObject)GameObject.Instantiate(sourceObject);
			}
			
			Item item = itemInstance.GetComponent<Item>();
			item.ItemDef = itemDef;
			
			string key = "appearDuration";	
			if (itemDef.AttributeMap.ContainsKey(key)) {
				item.SetAppearTime( float.Parse((string)itemDef.AttributeMap[key], CultureInfo.InvariantCulture) );
			}
			
			// Each instance, copies included, gets its own subscription, so any of them reports
			// pickups to ItemPicked.
			item.itemPickEvent += new ItemPickHandler(ItemPicked);
			
			if (item.rigidbody) {
				item.rigidbody.isKinematic = false; 
				item.rigidbody.useGravity = true;
				// Items pop up with a y speed of 2 and a random x speed between -3.5 and 0.1, so
				// most fly toward negative x.
				item.rigidbody.velocity = new Vector2(UnityEngine.Random.Range(-3.5f, 0.1f), 2);
				item.rigidbody.WakeUp();
			}
		}
		catch (Exception e)
		{
			// An error after instantiation leaves a partly set-up instance, which is still
			// returned.
			UnityEngine.Debug.Log(resourceKey);
			UnityEngine.Debug.Log("** EXCEPTION " + e.Message);
		}
		
		return itemInstance;
	}
	
	//----------------------------------------------
	private bool ProcessForceDrop(Character deadChar)
	{
		// Without a basic item table nothing is forced, even if the consumable list has chances of
		// 1.
		if(deadChar.BasicItemDict == null) { return false; }
		
		List<string> forceDropItemlist = new List<string>();
		//basicItem
		foreach (KeyValuePair<string, Dictionary<string,string>> item in deadChar.BasicItemDict)
		{
			// A chance of 1 or more means the item always drops; both tables are scanned, and each
			// match is spawned right away.
			if (float.Parse(item.Value[KEY_ITEM_PROB], CultureInfo.InvariantCulture) >= 1.0f)
			{
				forceDropItemlist.Add(item.Key);
			}	
		}
		
		//droppableItem
		if (deadChar.ItemList != null)
		foreach (KeyValuePair<string, float> item in deadChar.ItemList)
		{
			if (item.Value >= 1.0f)
			{
				forceDropItemlist.Add(item.Key);
			}	
		}
		
		for (int i=0; i<forceDropItemlist.Count; i++)
		{
			UnityEngine.Debug.Log("forceDropItemList  " + forceDropItemlist[i]);
			// Every forced item is spawned without touching the counters; whether it is handled as
			// basic or consumable depends on which table holds its key.
			StartDropItem(deadChar, forceDropItemlist[i] , deadChar.BasicItemDict.ContainsKey(forceDropItemlist[i]), true);
		}
		
		// True when at least one item was forced, which tells DropItem to skip the random roll.
		return forceDropItemlist.Count > 0;
	}
	
	//----------------------------------------------
	private string RandomBasicItem(Character deadCharacter) 
	{
		Utils.SeedRandomizer();
		
		// Roulette pick: the random value is compared with running sums of the prob entries in
		// table order. With Coins 0.3 and Gems 0.2, a roll of 0.4 skips Coins (sum 0.3) and picks
		// Gems (sum 0.5); a roll of 0.6 passes both and returns null, meaning no basic drop.
		float chance = UnityEngine.Random.Range(0, 1f);		
		float previousChance = 0;
		
		if(deadCharacter.BasicItemDict == null) { return null; }
		
		foreach (KeyValuePair<string, Dictionary<string,string>> item in deadCharacter.BasicItemDict)
		{
			if (chance < previousChance + float.Parse(item.Value[KEY_ITEM_PROB], CultureInfo.InvariantCulture)) {
				return item.Key;
			}
			else {
				previousChance += float.Parse(item.Value[KEY_ITEM_PROB], CultureInfo.InvariantCulture);
			}	
		}
		return null;
	}	
	
	//----------------------------------------------
	private string RandomItem(Dictionary<string, float> droppableItem) 
	{
		Utils.SeedRandomizer();
		
		// Same roulette over the consumable chances, but a hit only counts if ValidToDrop allows
		// it. A refused hit does not add its chance to the running sum, so later items are tested
		// against the same lower bound, and later passes keep the sum from earlier ones.
		float chance = UnityEngine.Random.Range(0, 1f);		
		float probCounter = 0;

		for (int i=0; i<1+bonusRound; i++) 
		{
			foreach (string itemKey in droppableItem.Keys) 
			{
				if (chance < probCounter + droppableItem[itemKey]) 
				{
					if (ValidToDrop(itemKey)) {
						return itemKey;
					}
				}
				else {
					probCounter = probCounter + droppableItem[itemKey];
				}
			}
		}
		
		return null;
	}
	
	//----------------------------------------------
	private bool ValidToDrop(string dropItemKey) 
	{
		//check valid
		if (!levelDef.LimitedItem.ContainsKey(dropItemKey)) {
			return false;
		}
		//check quantity
		int qty = int.Parse(levelDef.LimitedItem[dropItemKey]);
		
		// A consumable may drop only if the level lists it with a positive quantity and fewer than
		// that many have dropped: with a quantity of 2, the third roll for it is refused.
		if (qty <= 0) {
			return false;
		}
		
		if (dropItemSummary.ContainsKey(dropItemKey)) 
		{
			if (qty <= dropItemSummary[dropItemKey]) {
				return false;
			}
		}
	
		return true;
	}
	
	//----------------------------------------------
	public void SavePickedItem() 
	{
		// Each picked key adds one to the in-game stock if the profile has that key there, and
		// otherwise to the before-game stock; keys found in neither are not saved. Gems are added
		// too, so calling this twice counts everything twice.
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
		
		foreach(string itemKey in pickedList)
		{
			UnityEngine.Debug.Log("SavePickedItem - " + itemKey);
			
			if(userProfile.InGameItemQty.ContainsKey(itemKey)) {
				userProfile.InGameItemQty[itemKey]++;
			}
			else if(userProfile.BeforeGameItemQty.ContainsKey(itemKey)) {
				userProfile.BeforeGameItemQty[itemKey]++;
			}
		}
		
		userProfile.Gems += collectedGems;
	}
	
	//----------------------------------------------
	public void SavePickedCoins() 
	{
		UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
		// Adds the coins picked this level; like SavePickedItem, each call adds them again.
		userProfile.Coins += collectedCoins;
	}
	
	public string GetPickedItemIcons(bool addGems)
	{
		// Builds a comma-separated list of icon names: picked items whose definition has an icon,
		// then, when addGems is set, one icon_gem per collected gem. Two picked items with icons a
		// and b plus 2 gems give a,b,icon_gem,icon_gem.
		string icons = string.Empty;
		for (int i=0; i<pickedList.Count; i++) 
		{
			Definition itemDef = itemConfig.GetDefinitionByInternalKey(pickedList[i]);
			if (itemDef.AttributeMap["icon"] != null) 
			{
				icons = icons + itemDef.GetAttributeValue("icon");
				if (i < pickedList.Count-1) icons = icons + ",";
			}
		}
		// The separator between items and gems is only needed when both parts are non-empty.
		if (pickedList.Count > 0 && collectedGems > 0 &&addGems) 
			icons = icons + ",";
		
		if(addGems){
			for(int i=0; i<collectedGems; i++) {
				icons = icons + "icon_gem";
				if (i < collectedGems-1) icons = icons + ",";
			}
		}
			
		UnityEngine.Debug.Log("GetPickedItemIcons - " + icons);
		
		return icons;
	}
	
	//----------------------------------------------
	//debug
	//----------------------------------------------
	public void OnGUI2()
	{
		// Debug buttons: the first spawns 20 coins two units to the right of the hero; the second
		// toggles spawning one more coin there on every call while it is on.
		if (hero == null) {
			UnitManager unitManager = gameObject.GetComponent<UnitManager>();
			hero = unitManager.SummonedHero;
		}
		
		Vector2 screenSzie = new Vector2(Screen.width, Screen.height);
		if(GUI.Button(new Rect(screenSzie.x-100f, 40, 100, 40), "coins")) {
			
			Vector3 pos = hero.transform.position;
			pos.x += 2f;
			
			Definition itemDef = Manager.ItemConfig.GetDefinitionByInternalKey("Coins");
			itemDef.AttributeMap["affectedValue"] = "1";
			
			GameObject itemInstance = LoadItemResource(null, itemDef); 
			
			StartCoroutine(CloneItem(itemInstance, itemDef, pos, 20));  
		}
		
		if(GUI.Button(new Rect(screenSzie.x-100f, 80, 100, 40), "coins " + loop)) {
			loop = !loop;
		}
		
		if(loop) {
			Definition itemDef = Manager.ItemConfig.GetDefinitionByInternalKey("Coins");
			itemDef.AttributeMap["affectedValue"] = "1";
			
			GameObject itemInstance = LoadItemResource(null, itemDef); 
			itemInstance.transform.position = hero.transform.position;
			
			Vector3 finalPos = itemInstance.transform.position;
			finalPos.x += 2;
			finalPos.y = 0.11f;
			
			// The y is raised to at least 0.3 above the item's floor height.
			finalPos.y = Mathf.Max(finalPos.y, itemInstance.GetComponent<Item>().FloorHeight + 0.3f);
			
			StartCoroutine(CloneItem(itemInstance, itemDef, finalPos, 1));  
		}
	}
}
