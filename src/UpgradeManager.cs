/*
 * Spends the selected profile's coins or gems on level upgrades and consumable items. Upgrade and
 * PurchaseItem each check the unlock stage and the balance, raise the stored level or count, and
 * call Purchase to deduct and save the currency. IsLocked and AutoUnlock rely on NextUnlockLevel
 * to find the stage an object needs next. The public methods reload the selected profile into the
 * shared field before reading it, so a profile change after Awake is picked up.
 */
using UnityEngine;

public class UpgradeManager : MonoBehaviour
{
	private UserProfileManager userProfileMgr;
    private UserProfile userProfile;
	
	private const string KEY_BUY_UNIT = "buyUnit";
	private const string KEY_UPGRADE_PRICE = "upgradePrice";
	private const string KEY_UNLOCK_LEVEL = "unlockLevel";
	private const string KEY_UNLOCK_PRICE = "unlockPrice";
	
    public void Awake()
    {
        userProfileMgr = Manager.UserProfileManager;
        userProfile = userProfileMgr.GetSelectedProfile();
    }
	
	public bool Upgrade(PurchaseType purType, Configuration config, string key)
	{
		if (config == null) 
		{
			Debug.Log("Config can not be null");
			return false;
		}
		
		userProfile = userProfileMgr.GetSelectedProfile();
		
		Definition def = config.GetDefinitionByInternalKey(key);
		// A level number of "-1" marks an object not yet bought. It parses to -1, so the count
		// check passes, and only an owned level is checked for the "Max" price.
		ObjectLevelDefinition curLevel = userProfile.GetCurrectLevel(config, key);

		int currentLevel = int.Parse(curLevel.LevelNum);
		// For example, five level entries and current level 5 mean no next level exists.
		if(def.LevelArray.Count<= currentLevel ||(curLevel.LevelNum != "-1" && curLevel.GetAttributeValue(KEY_UPGRADE_PRICE).Equals("Max")))
		{
			Debug.Log("reach max level");
			return false;
		}
		
		string buyUnitKey = (def.AttributeMap[KEY_BUY_UNIT] == null) ? "0" : def.AttributeMap[KEY_BUY_UNIT].ToString();
		// A first purchase costs the definition's unlockPrice in the definition's currency; an
		// owned level takes both the price and the currency from that level's entry.
		int price = (def.AttributeMap[KEY_UNLOCK_PRICE] == null) ? 0 : int.Parse(def.AttributeMap[KEY_UNLOCK_PRICE].ToString());
		
		
		if(currentLevel != -1)
		{
			buyUnitKey = curLevel.GetAttributeValue(KEY_BUY_UNIT);
			price = int.Parse(curLevel.GetAttributeValue(KEY_UPGRADE_PRICE));
		}
		
		if(IsLocked(purType, def))
		{
			Debug.Log("level locked");
			return false;
		}

		BuyUnit buyUnit = (BuyUnit)System.Enum.Parse(typeof(BuyUnit), buyUnitKey);
		int isLimit = (buyUnit==BuyUnit.Coins)? userProfile.Coins : userProfile.Gems;
		if(isLimit >= price)
		{
			// Buying from -1 goes straight to level 1; otherwise the level rises one step, so
			// level 3 becomes 4. The new level's entry is written into the dictionary for the
			// purchase type.
			currentLevel = (currentLevel == -1)? 1 : currentLevel + 1;
			ObjectLevelDefinition newLevel = config.GetSpecificLevel(key, currentLevel);
			
			if(purType == PurchaseType.Hero)
				userProfile.HeroLevel = currentLevel;
			else if(purType == PurchaseType.AutoHero)
				userProfile.AllAutoHeroLevel[key] = newLevel;			
			else if(purType == PurchaseType.Unit)
				userProfile.AllArmyLevel[key] = newLevel;
			else if(purType == PurchaseType.SpecialSkill)
				userProfile.SPLevel[key] = newLevel;
			else if(purType == PurchaseType.Support) {
				// Support upgrades also refresh the derived MP level and the special skill and
				// summon slot limits. These are read from the three fixed support keys, which must
				// all be present.
				userProfile.AllSupportLevel[key] = newLevel;
                userProfile.MPLevel = int.Parse(userProfile.AllSupportLevel["mpGeneratorLevel"].LevelNum);
                userProfile.SpSlotLimit = int.Parse(userProfile.AllSupportLevel["SPSlotLimit"].GetAttributeValue("size"));
                userProfile.SummonLimit = int.Parse(userProfile.AllSupportLevel["summonSlotLimit"].GetAttributeValue("size"));
			}
			
			Purchase(buyUnit, price);
			// The new level is persisted under the selected hero's name joined to the key with an
			// underscore, such as Hero1_ followed by the key.
			userProfileMgr.AddKeyPairConfig(userProfileMgr.GetSelectedHero() + "_" + key, currentLevel.ToString());
			return true; //if purchase success
		}
		else 
		{
			Debug.Log("not enough " + buyUnit);
			return false; //if purchase failed
		}
	}
	
	public bool PurchaseItem(string key)
	{
		return PurchaseItem(key,1);
	}
	
	public bool PurchaseItem(string key, int amount)
	{
		userProfile = userProfileMgr.GetSelectedProfile();
		Definition def = Manager.ItemConfig.GetDefinitionByInternalKey(key);
		
		object result = def.AttributeMap["unlockLevel"];
		// Items are checked against the stored unlockLevel attribute rather than NextUnlockLevel,
		// and compared with the level of the last stage of the last dungeon.
		int unlockLevel = (result == null) ? 0 : int.Parse(result.ToString());
		
		int dungeon1 = userProfile.GetLastDungeon();
		int stageX = userProfile.GetLastStage(dungeon1);
		int stage1	= Manager.DungeonConfig.GetStageLevel(dungeon1,stageX);
		
		if(unlockLevel > stage1)
		{
			Debug.Log("level locked");
			return false;
		}
		
		result = def.AttributeMap["buyUnit"];
		string buyUnitKey = (result == null) ? "0" : result.ToString();
		BuyUnit buyUnit = (BuyUnit)System.Enum.Parse(typeof(BuyUnit), buyUnitKey);
		
		result = def.AttributeMap["upgradePrice"];
		int price = (result == null) ? 0 : int.Parse(result.ToString());
		
		int isLimit = (buyUnit==BuyUnit.Coins)? userProfile.Coins : userProfile.Gems;
		// The whole batch is charged at once: price 50 and amount 3 need at least 150 of the
		// currency.
		if(isLimit >= price * amount)
		{
			Purchase(buyUnit, price * amount);
			string keyqty = userProfileMgr.GetSelectedHero() + "_" + key + "_ItemQty";
			// The saved per-hero count and the in-memory dictionary chosen by itemType are both
			// raised by amount; the logged quantity is the new saved total.
			int itemAmt = int.Parse(userProfileMgr.GetKeyPairConfig(keyqty));
			itemAmt += amount;
			userProfileMgr.AddKeyPairConfig(keyqty,itemAmt.ToString());
			
			result = def.AttributeMap["itemType"];
			string itemTypeKey = (result == null) ? "0" : result.ToString();
			ItemType itemType = (ItemType)System.Enum.Parse(typeof(ItemType), itemTypeKey);
			if(itemType == ItemType.BeforeGame)
				userProfile.BeforeGameItemQty[key] += amount;
			else
				userProfile.InGameItemQty[key] += amount;
			
			Muneris.LogEventParams("[" + Manager.UserProfileManager.GetSelectedProfile().GameMode + "] Purchase " + PurchaseType.Item,new object[]{"ID",key,"Qty",itemAmt});
			return true; //if purchase success
		}
		else 
		{
			Debug.Log("not enough " + buyUnit + ", require " + price * amount);
			return false; //if purchase failed
		}
	}
	
	/// <summary>
	/// Subtracts amount from the chosen currency, stores the new total and returns it; an unknown unit
	/// returns 0 and changes nothing.
	/// </summary>
	public int Purchase(BuyUnit buyUnit, int amount)
	{
		userProfile = userProfileMgr.GetSelectedProfile();
		int amt = 0;
		if(buyUnit == BuyUnit.Coins)
		{
			userProfile.Coins -= amount;
			userProfileMgr.AddKeyPairConfig(userProfileMgr.GetSelectedHero() + "_CoinTotal", userProfile.Coins.ToString());
			amt = userProfile.Coins;
		}
		else if(buyUnit == BuyUnit.Gems)
		{
			userProfile.Gems -= amount;
			// Gems are saved under one key shared by all heroes, while coins are saved per hero.
			userProfileMgr.AddKeyPairConfig("GemTotal", userProfile.Gems.ToString());
			amt = userProfile.Gems;
		}
		return amt;
	}

	public bool IsLocked(PurchaseType purType, Definition def)
	{
		userProfile = userProfileMgr.GetSelectedProfile();
		int dungeon3 = userProfile.GetLastDungeon();
		int stageY = userProfile.GetLastStage(dungeon3);
		int stageY2	= Manager.DungeonConfig.GetStageLevel(dungeon3,stageY);
		// Locked means the next unlock level is above the stage level reached; equal levels count
		// as unlocked.
		return  NextUnlockLevel(purType,def) > stageY2;
	}
	
	public int NextUnlockLevel(PurchaseType purType, Definition def)
	{	
		string finalResult = "0";
		System.Collections.Generic.Dictionary<string,ObjectLevelDefinition> level = new System.Collections.Generic.Dictionary<string, ObjectLevelDefinition>();
		
		// check for unlocking form definition first
		userProfile = userProfileMgr.GetSelectedProfile();
		if(purType == PurchaseType.Hero)  
		{
			// HeroLevel is one-based, so level 1 reads entry 0 of the level array.
			level.Add(def.Key,(ObjectLevelDefinition)def.LevelArray[userProfile.HeroLevel - 1]);
		}
		else if(purType == PurchaseType.Base) 
		{
			level.Add(def.Key,userProfile.GetCurrectLevel(Manager.EnvUnitConfig, def.Key));
		}
		else if(purType == PurchaseType.AutoHero)
		{
			// An auto hero that is not yet unlocked takes its unlock level from the selected
			// hero's army definition attribute, "unlock" plus the key, or 0 when that attribute is
			// absent.
			level = userProfile.AllAutoHeroLevel;		
			if(level[def.Key].LevelNum.Equals("-1"))
			{
				string selectedhero = Manager.UserProfileManager.GetSelectedHero();
				Definition armydef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(selectedhero);
				string classifiedResult = armydef.GetAttributeValue("unlock" + def.Key);
				if(classifiedResult != null)
					return int.Parse(classifiedResult);
				else
					return 0;
			}
		}
		else if(purType == PurchaseType.Unit) 
		{
			level = userProfile.AllArmyLevel;
		}
		else if(purType == PurchaseType.SpecialSkill) 
		{
			level = userProfile.SPLevel;
		}
		else if(purType == PurchaseType.Support) 
		{
			level = userProfile.AllSupportLevel;
		}
		else if(purType == PurchaseType.Item)
		{
			return int.Parse(def.GetAttributeValue(KEY_UNLOCK_LEVEL));
		}
		
		// Types not handled above leave the dictionary empty, so this lookup throws; an owned
		// level without unlockLevel yields 0.
		if(level[def.Key].LevelNum.Equals("-1"))
		{
			finalResult =  def.GetAttributeValue(KEY_UNLOCK_LEVEL);
		}
		else
		{
			finalResult = (level[def.Key].GetAttributeValue(KEY_UNLOCK_LEVEL)==null)?  "0" : level[def.Key].GetAttributeValue(KEY_UNLOCK_LEVEL);
		}
		
		return int.Parse(finalResult);
	}
	
	public bool AutoUnlock(PurchaseType purType, Configuration config, Definition def)
	{
		if(purType == PurchaseType.Item) return false;
		userProfile = userProfileMgr.GetSelectedProfile();
		int dungeon2 = userProfile.GetLastDungeon();
		int stageX = userProfile.GetLastStage(dungeon2);
		int stageX2	= Manager.DungeonConfig.GetStageLevel(dungeon2,stageX);
		// Auto-unlocks only at exactly the unlock stage level, only while the object is unowned
		// (level -1 or 0), and only when it is free, with no unlockPrice or a price of "0". It
		// then runs an ordinary Upgrade.
		if(NextUnlockLevel(purType,def) != stageX2) return false;
		if(int.Parse( userProfile.GetCurrectLevel(config,def.Key).LevelNum) > 0) return false;
		if(def.AttributeMap[KEY_UNLOCK_PRICE] == null)
			return Upgrade(purType,config,def.Key);
		else if(def.GetAttributeValue("unlockPrice") =="0")
			return Upgrade(purType,config,def.Key);
		else
			return false;
	}
}
