/*
 * Keeps one hero's saved state and moves it to and from a key/value and list store, using keys
 * prefixed with the hero key. That state covers levels, selected skills and units, item
 * quantities, currency and dungeon/stage progress. The constructor calls LoadUserProfile, which
 * first resets every field to defaults and then overwrites them from the store, so values that are
 * absent mostly keep their defaults. Progress is kept in two places: a map from dungeon number to
 * the highest stage reached, and a two-slot array for the current dungeon and stage. Advance moves
 * both forward, and the Save methods write everything back. Gems use a single unprefixed key.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UserProfile 
{	
	/// <summary>
	/// Separator for the flat "dungeon,stage,dungeon,stage" string that SaveLevelProgress writes
	/// and LoadUserProfile splits.
	/// </summary>
	private const char delimiter = ',';
	/// <summary>
	/// Indexes into currentLevel: slot 0 holds the current dungeon and slot 1 the current stage.
	/// </summary>
	private const int MAP_INDEX = 0;
	private const int STAGE_INDEX = 1;

	private GamePlayMode playMode;
	private string heroKey;
	private int heroLevel;
	
	//<object name,object level>
	private List<string> selectedSP;
	/// <summary>
	/// SP level definitions keyed by SP key; LoadUserProfile uses level 1 for any SP with no stored
	/// level.
	/// </summary>
	private Dictionary<string, ObjectLevelDefinition> spLevel;
	/// <summary>
	/// Must contain "SPSlotLimit", "summonSlotLimit" and "mpGeneratorLevel", because
	/// LoadUserProfile reads these by indexer and parses them.
	/// </summary>
	private Dictionary<string, ObjectLevelDefinition> allSupportLevel;
	private int spSlot;
	/// <summary>
	/// The most entries of selectedSP that SaveSelectedSP accepts, taken from the "size" attribute
	/// of the "SPSlotLimit" support.
	/// </summary>
	private int spSlotLimit;
	
	private List<string> selectedAutoHero;
	/// <summary>
	/// One entry of SUMMON_HERO_KEY, the one matching this profile's hero index, is removed after
	/// loading. SaveSelectedArmy writes "Lock" for any entry whose LevelNum is "-1".
	/// </summary>
	private Dictionary<string, ObjectLevelDefinition> allAutoHeroLevel;
	
	//<unit key, unit level>
	private Dictionary<string, ObjectLevelDefinition> allArmyLevel;
	private int autoHeroSlot;
	
	/// <summary>
	/// Upper bound on selectedArmy.Count that SaveSelectedArmy enforces, read from the
	/// "summonSlotLimit" support.
	/// </summary>
	private int summonLimit;
	
	private List<string> selectedArmy;
	
	//for PVP enemy selected
	private List<string> selectedSummonArmy;
	
	
	private List<string> activatedItem;
	private Dictionary<string, int> beforeGameItemQty;
	/// <summary>
	/// Item keys per slot index; LoadUserProfile creates slots 0 and 1, and SaveSlotItemKey expects
	/// the keys to run 0, 1, … without gaps.
	/// </summary>
	private Dictionary<int, List<string>> slotItemKey;
	private Dictionary<string, int> inGameItemQty;

	/// <summary>
	/// Maps a dungeon number to the highest stage reached there. Having a key at all is what counts
	/// as unlocked, and reset and load both leave at least the entry 1→1.
	/// </summary>
	private Dictionary<int, int> levelProgress = new Dictionary<int, int>();
	/// <summary>
	/// The current position as [dungeon, stage], read and written only through MAP_INDEX and
	/// STAGE_INDEX.
	/// </summary>
	private int[] currentLevel = new int[2];
	
	/// <summary>
	/// The dungeon most recently unlocked by Advance, persisted under heroKey + "_NewDungeon".
	/// </summary>
	private int newDungeon;
	
	private int coins;
	private int gems;
	
	private int unlockNoteLevel;
	private int unlockNoteDungeon;

	private int lastMapPoint;
	
	private int mpLevel;
	
	private UserProfileManager userProfileMgr;
	
	
	
	/// <summary>
	/// Indexed by the hero number minus one; LoadUserProfile drops the entry at this profile's own
	/// index from allAutoHeroLevel.
	/// </summary>
	private string[] SUMMON_HERO_KEY = {"Slayer", "Gunner", "Mage"};
	
	public UserProfile(UserProfileManager userProfileMgr, string heroKey){
		this.heroKey = heroKey; 
		this.userProfileMgr = userProfileMgr;
		
		LoadUserProfile();
	}

	public bool IsGameEnded{get;set;}
	public GamePlayMode GameMode
	{
		get { return playMode; }
		set { playMode = value; }
	}
	
	public string HeroKey
	{
		get { return heroKey; }
		set { heroKey = value; }
	}
	
	public int HeroLevel
	{
		get { return heroLevel; }
		set { heroLevel = value; }
	}
	
	public List<string> SelectedSP
	{
		get { return selectedSP; }
		set { selectedSP = value; }
	}
	
	public Dictionary<string, ObjectLevelDefinition> SPLevel
	{
		get { return spLevel; }
		set { spLevel = value; }
	}
	
	public Dictionary<string, ObjectLevelDefinition> AllSupportLevel
	{
		get { return allSupportLevel; }
		set { allSupportLevel = value; }
	}
	
	public int SpSlot
	{
		get { return spSlot; }
		set { spSlot = value; }
	}
	
	
	public int SpSlotLimit
	{
		get { return spSlotLimit; }
		set { spSlotLimit = value; }
	}
	
	public List<string> SelectedAutoHero
	{
		get { return selectedAutoHero; }
		set { selectedAutoHero = value; }
	}
	
	public Dictionary<string, ObjectLevelDefinition> AllAutoHeroLevel
	{
		get { return allAutoHeroLevel; }
		set { allAutoHeroLevel = value; }
	}
	
	
	public Dictionary<string, ObjectLevelDefinition> AllArmyLevel
	{
		get { return allArmyLevel; }
		set { allArmyLevel = value; }
	}
	
	public int AutoHeroSlot
	{
		get { return autoHeroSlot; }
		set { autoHeroSlot = value; }
	}
	
	
	
	public int SummonLimit
	{
		get { return summonLimit; }
		set { summonLimit = value; }
	}
	
	public List<string> SelectedArmy
	{
		get { return selectedArmy; }
		set { selectedArmy = value; }
	}
	
	
	public List<string> SelectedSummonArmy
	{
		get { return selectedSummonArmy; }
		set { selectedSummonArmy = value; }
	}
	
	
	public List<string> ActivatedItem
	{
		get { return activatedItem; }
		set { activatedItem = value; }
	}
	
	public Dictionary<string, int> BeforeGameItemQty
	{
		get { return beforeGameItemQty; }
		set { beforeGameItemQty = value; }
	}
	
	
	public Dictionary<int, List<string>> SlotItemKey
	{
		get { return slotItemKey; }
		set { slotItemKey = value; }
	}
	
	
	public Dictionary<string, int> InGameItemQty
	{
		get { return inGameItemQty; }
		set { inGameItemQty = value; }
	}
	
	
	
	public Dictionary<int, int> LevelProgress
	{
		get { return levelProgress; }
		set { levelProgress = value; }
	}
	
	public int CurrentDungeon
	{
		get {return currentLevel[MAP_INDEX];}
		set {
			Debug.Log("set CurrentDungeon" + value);
			currentLevel[MAP_INDEX] = value;
		}
	}
	
	public int CurrentStage
	{
		get {return currentLevel[STAGE_INDEX];}
		set {currentLevel[STAGE_INDEX] = value;}
	}
	
	public int Coins
	{
		get { return coins; }
		set { coins = value; }
	}
	
	public int Gems
	{
		get { return gems; }
		set { gems = value; }
	}
	
	public int UnlockNotificationLevel
	{
		get { return unlockNoteLevel; }
		set { unlockNoteLevel = value; }
	}
	
	public int UnlockNotificationDungeon
	{
		get { return unlockNoteDungeon; }
		set { unlockNoteDungeon = value; }
	}
	
	
	public int LastMapPoint
	{
		get { return lastMapPoint; }
		set { lastMapPoint = value; }
	}
	
	
	public int MPLevel
	{
		get { return mpLevel; }
		set { mpLevel = value; }
	}
	
	/// <summary>
	/// Returns false when the current dungeon has no progress entry. Returns true when the furthest
	/// unlocked stage has a higher stage level than the current stage. For example, with progress
	/// {1:5, 2:3} while playing dungeon 1 stage 4, it compares the level of (2,3) with the level of
	/// (1,4). It also returns true when the stored progress for the current dungeon is 21.
	/// </summary>
	public bool  IsReplay()
	{
		if (!LevelProgress.ContainsKey(CurrentDungeon))
		{ 
			return false; 
		}
		else if(Manager.DungeonConfig.GetStageLevel(GetLastDungeon(), GetLastStage( GetLastDungeon())) > Manager.DungeonConfig.GetStageLevel(CurrentDungeon,CurrentStage))
		{
			return true;
		}
		else if(LevelProgress[CurrentDungeon] == 21) {
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Moves to the next stage, records progress, and rolls over to the next dungeon when needed.
	/// For example, with 10 stages in dungeon 2 and stage 10 cleared: stage becomes 11, progress[2]
	/// is raised to 11, then the dungeon becomes 3 and the stage resets to 1. If dungeon 2 was the
	/// last dungeon, the position stays at 2-10 and the game is marked ended.
	/// </summary>
	public void Advance()
	{
		// The stage is incremented first so that the progress comparison below uses the stage just
		// reached.
		currentLevel[STAGE_INDEX]++;
		Debug.Log("Advance :" + currentLevel[STAGE_INDEX]);
		//uppdate progress
		if (levelProgress.ContainsKey(currentLevel[MAP_INDEX])) 
		{
			// Stored progress only ever rises, so replaying an earlier stage leaves it unchanged.
			if (currentLevel[STAGE_INDEX] > levelProgress[currentLevel[MAP_INDEX]])
			{
				Debug.Log("unlock a new stage : " + currentLevel[MAP_INDEX] + "-" +currentLevel[STAGE_INDEX]);
				levelProgress[currentLevel[MAP_INDEX]] = currentLevel[STAGE_INDEX];
			}
		}else{
			Debug.Log("unlock new dungeon : " + currentLevel[MAP_INDEX] + "-" +currentLevel[STAGE_INDEX]);
			// A dungeon with no entry yet gets one, starting at the stage just reached.
			levelProgress.Add(currentLevel[MAP_INDEX], currentLevel[STAGE_INDEX]);
		}
		
		
		int totalStages = Manager.DungeonConfig.GetTotalStages(currentLevel[MAP_INDEX]);
		Debug.Log("totalStages :" + totalStages);
		
		// A stage above the stage count means the dungeon's last stage was just cleared, e.g. 10
		// stages and stage 11.
		if (currentLevel[STAGE_INDEX] > totalStages) 
		{
			currentLevel[MAP_INDEX]++;
			int totalDungeons = Manager.DungeonConfig.GetTotalDungeons();
			Debug.Log("currentLevel[MAP_INDEX]:" + currentLevel[MAP_INDEX] + " totalDungeons:" + totalDungeons);
			// Past the last dungeon, step back to it and clamp the stage to its stage count, so
			// the position still names a real stage.
			if (currentLevel[MAP_INDEX] > totalDungeons) 
			{
				Debug.Log("Advance IsGameEnded :" + currentLevel[STAGE_INDEX]);
				currentLevel[MAP_INDEX]--;
				
				// fix progress error
				if (currentLevel[STAGE_INDEX] > totalStages) 
				{
					currentLevel[STAGE_INDEX] = totalStages;
					levelProgress[currentLevel[MAP_INDEX]] = currentLevel[STAGE_INDEX];
					IsGameEnded = true;
				}
			}
			else 
			{
				Debug.Log("Advance NotGameEnded:" + currentLevel[STAGE_INDEX]);
				
				if (!levelProgress.ContainsKey(currentLevel[MAP_INDEX]))
				{
					// Saved right away, so the unlock persists even if SaveUserProfile is not
					// called later.
					levelProgress.Add(currentLevel[MAP_INDEX], 1);
					SaveLevelProgress();

					// Setting the property also writes the value to the store.
					NewDungeon = currentLevel[MAP_INDEX];
				}
				// The stage restarts at 1 even when the next dungeon already had progress.
				currentLevel[STAGE_INDEX] = 1;
			}
		}
	}
	
	public int NewDungeon
	{
		get{return newDungeon;}
		set
		{
			// Writes to the store only when the value changes; setting 3 twice writes once.
			if(value != newDungeon)
			{
				userProfileMgr.AddKeyPairConfig(heroKey + "_NewDungeon", value.ToString());
				newDungeon = value;
			}
		}
	}
	
	/// <summary>
	/// Returns the highest dungeon number in levelProgress, or 0 if the map is empty.
	/// </summary>
	public int GetLastDungeon()
	{
		int last = 0;
		foreach(int dungeonId in levelProgress.Keys)
		{
			last = Math.Max(dungeonId, last);
		}
		return last;
	}
	
	/// <summary>
	/// Throws KeyNotFoundException for a dungeon with no entry; IsReplay avoids this by passing
	/// GetLastDungeon.
	/// </summary>
	public int GetLastStage(int dungeonId)
	{
		return levelProgress[dungeonId];
	}
	
	
	/// <summary>
	/// A stage is unlocked when its number is at most the stored progress; progress 4 unlocks
	/// stages 1–4 of that dungeon.
	/// </summary>
	public bool IsStageUnlocked(int dungeonId, int stageId)
	{
		if (IsDungeonUnlocked(dungeonId))
		{
			if (levelProgress[dungeonId] >= stageId)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool IsDungeonUnlocked(int dungeonId)
	{
		return levelProgress.ContainsKey(dungeonId);
	}
	
	
	
	/// <summary>
	/// Builds one character per dungeon, starting from dungeon 1. The character is '1' when the
	/// dungeon has no unlockPrice or its price is "0", otherwise '0'. For example, prices none,
	/// "0", "500" give "110". The result is stored under the unprefixed "DungeonUnlock" key.
	/// </summary>
	public void ResetDungeonLock()
	{
		int totalDungeon = Manager.DungeonConfig.GetTotalDungeons();
		
		string seq = string.Empty;
		
		for (int i = 0; i < totalDungeon; i++)
		{
			Definition dungeon =  Manager.DungeonConfig.getDungeonSetting(i+1);
			if(dungeon.AttributeMap["unlockPrice"] != null)
			{
				if(dungeon.GetAttributeValue("unlockPrice") == "0")
				{
					// seq is a string, so += 1 appends the character '1' rather than adding a
					// number.
					seq += 1;
				}else{
					seq += 0;
				}
			}
			else
			{
					seq += 1;
			}
		}
		Debug.Log("UnLockDungeon AddKeyPairConfig - " + seq);
		userProfileMgr.AddKeyPairConfig("DungeonUnlock",seq);
	}
	
	/// <summary>
	/// Any in-memory changes not yet saved are lost, because loading starts with a reset.
	/// </summary>
	public void ReloadUserProfile()
	{
		LoadUserProfile();
	}
	
	/// <summary>
	/// Restores defaults in memory only: fresh empty collections, hero level 1, and position 1-1
	/// with progress {1:1}. slotItemKey, newDungeon, summonLimit, playMode and lastMapPoint are
	/// left as they are.
	/// </summary>
	public void ResetUserProfile()
	{
		heroLevel = 1;
		
		selectedSP = new List<string>();
		spLevel = new Dictionary<string, ObjectLevelDefinition>();
		allSupportLevel = new Dictionary<string, ObjectLevelDefinition>();
		
		spSlot = 1;
		spSlotLimit = 2;
		
		selectedAutoHero = new List<string>();
		allAutoHeroLevel = new Dictionary<string, ObjectLevelDefinition>();
		autoHeroSlot = 0;
		
		selectedArmy = new List<string>();
		selectedSummonArmy = new List<string>();
		allArmyLevel = new Dictionary<string, ObjectLevelDefinition>();

		activatedItem = new List<string>();
		beforeGameItemQty = new Dictionary<string, int>();
		inGameItemQty = new Dictionary<string, int>();
		
		mpLevel = 0;
		
		coins = 0;
		gems = 0;
		
		// levelProgress is cleared in place rather than replaced, so a dictionary obtained earlier
		// through LevelProgress stays the live one.
		levelProgress.Clear();
		levelProgress.Add(1, 1);
		currentLevel[MAP_INDEX] = 1;
		currentLevel[STAGE_INDEX] = 1;
		
		unlockNoteLevel = 0;
		unlockNoteDungeon = 0;
	}
	
	public void LoadUserProfile()
	{
		Debug.Log("Start load " +  heroKey + " profile");
		// The reset must come first. The Add calls below rely on allSupportLevel, inGameItemQty
		// and beforeGameItemQty starting empty, and a duplicate key would throw.
		ResetUserProfile();

		// The hero level is stored under the hero key twice, e.g. "Hero1_Hero1".
		string value = userProfileMgr.GetKeyPairConfig(heroKey + "_" + heroKey);
		heroLevel = (value == null) ? heroLevel : int.Parse(value);

		
		selectedSP = Manager.UserProfileManager.GetListConfig(heroKey + "_SelectedSP");
		spLevel = new Dictionary<string, ObjectLevelDefinition>();
		List<Definition> spKeyList = Manager.SpConfig.GetHeroSPList(heroKey);
		
		for (int i = 0; i < spKeyList.Count; i++) 
		{
			value = userProfileMgr.GetKeyPairConfig(heroKey + "_" + spKeyList[i].Key);
			// SP with no stored value default to level 1, whereas LoadUnitLevel passes -1 for
			// missing values.
			int level = (value == null) ? 1 : int.Parse(value);
			ObjectLevelDefinition def = Manager.SpConfig.GetSpecificLevel(spKeyList[i].Key, level);
			spLevel.Add(spKeyList[i].Key, def);
		}
		
		List<Definition> supportKeys = Manager.GameConfig.SupportList.ToList();
		Dictionary<string, ObjectLevelDefinition> supportLevelDict = LoadUnitLevel(Manager.GameConfig, supportKeys);
		
		foreach(KeyValuePair<string, ObjectLevelDefinition> element in supportLevelDict){
			allSupportLevel.Add(element.Key, element.Value);
		}
		// Each of these reads throws if its support key is missing or its attribute is not an
		// integer.
		spSlotLimit = int.Parse(allSupportLevel["SPSlotLimit"].GetAttributeValue("size"));
		summonLimit = int.Parse(allSupportLevel["summonSlotLimit"].GetAttributeValue("size"));
		mpLevel = int.Parse(allSupportLevel["mpGeneratorLevel"].LevelNum);
		
		selectedAutoHero = Manager.UserProfileManager.GetListConfig(heroKey + "_AutoHeroSummonList");
		List<Definition> heroKeys = Manager.ArmyUnitConfig.GetAutoHeroList().ToList();
		
		allAutoHeroLevel = LoadUnitLevel(Manager.ArmyUnitConfig, heroKeys);
		
		int heroIdx = (int.Parse(heroKey.Substring(heroKey.Length-1))-1);	////첫번째 영웅이면 Hero1-1 = 0, 두번째 영웅이면 Hero2-1 = 1
		// Removes the auto hero at this hero's index; for example, index 1 removes "Gunner". An
		// index outside 0–2 removes nothing.
		for(int i = 0; i < SUMMON_HERO_KEY.Length; i++){
			if(i == heroIdx){
				allAutoHeroLevel.Remove(SUMMON_HERO_KEY[i]);
			}
		}
		
		
		selectedArmy = Manager.UserProfileManager.GetListConfig(heroKey + "_ArmySummonList");
		selectedSummonArmy = 	Manager.UserProfileManager.GetListConfig(heroKey + "_SummonList");
		
		allArmyLevel = new Dictionary<string, ObjectLevelDefinition>();
		List<Definition> unitKeys = Manager.ArmyUnitConfig.GetSummonableUnitList().ToList();
		// The summonable unit levels replace the map, then environment unit levels are merged in;
		// a key present in both lists makes Add throw.
		allArmyLevel = LoadUnitLevel(Manager.ArmyUnitConfig, unitKeys);
		
		List<Definition> envUnitKeys = Manager.EnvUnitConfig.EnvUnitList.ToList();
		Dictionary<string, ObjectLevelDefinition> enviUnitLevelDict = LoadUnitLevel(Manager.EnvUnitConfig, envUnitKeys);
		
		foreach(KeyValuePair<string, ObjectLevelDefinition> element in enviUnitLevelDict){
			allArmyLevel.Add(element.Key, element.Value);
		}
		
		activatedItem = Manager.UserProfileManager.GetListConfig(heroKey + "_UsedItem");
		
		slotItemKey = new Dictionary<int, List<string>>(); 
		
		// Two item slots, matching the fixed loop in SaveSlotItemKey.
		int slotCount = 2;
		
		for (int i = 0; i < slotCount; i++) {
			slotItemKey.Add(i, Manager.UserProfileManager.GetListConfig(heroKey + "_" + i + "_SlotItem"));
		}
		
		
		List<Definition> allItemList = Manager.ItemConfig.GetPVEInGameItemList().ToList();
		
		
		
		// PVE, PVP and shared items are combined into one list; a key that appears in more than
		// one list throws on the Add below.
		allItemList.AddRange(Manager.ItemConfig.GetPVPInGameItemList().ToList());
		allItemList.AddRange(Manager.ItemConfig.GetSharedInGameItemList().ToList());
		
		for (int i = 0; i < allItemList.Count; i++) 
		{
			value = userProfileMgr.GetKeyPairConfig(heroKey + "_" + allItemList[i].Key + "_ItemQty");
			int currentQTy = (value == null) ? 0 : int.Parse(value);
			
			inGameItemQty.Add(allItemList[i].Key, currentQTy);
			
		}
		
		List<string> beforeGameItemList = Manager.UserProfileManager.GetListConfig(heroKey + "_BeforeItem");
		for (int i = 0; i < beforeGameItemList.Count; i++)
		{
			// Uses the same "_ItemQty" key pattern as in-game items, so an item in both lists
			// reads the same stored quantity.
			value = userProfileMgr.GetKeyPairConfig(heroKey + "_" + beforeGameItemList[i] + "_ItemQty");
			int currentQTy = (value == null) ? 0 : int.Parse(value);
			
			beforeGameItemQty.Add(beforeGameItemList[i], currentQTy);
			
		}
		
		
		// Progress is read as "d,s" pairs. An odd token count discards the whole string, and any
		// pair that fails to parse or is not positive is skipped.
		value = userProfileMgr.GetKeyPairConfig(heroKey + "_LevelProgress");
		
		if(value == null)
		{
			Debug.Log("KEY_LEVEL_PROGRESS null");
			levelProgress.Clear();
			levelProgress.Add(1, 1);
			currentLevel[MAP_INDEX] = 1;
			currentLevel[STAGE_INDEX] = 1;
		}
		else
		{
			int lastDungeon = 1;
			int lastStage = 1;
			String [] token = value.Split(delimiter);
			if(token.Length % 2 == 0){
				for (int i = 0; i < token.Length; i+=2) 
				{
					int dungeon = 0;
					int stage = 0;
					
					if(int.TryParse(token[i], out dungeon) && 
							int.TryParse(token[i+1], out stage) &&
							dungeon > 0 &&
							stage > 0){
						
						
						// The current position becomes the pair with the highest dungeon; on a tie
						// the later pair wins, e.g. "1,5,2,3,2,4" gives 2-4.
						if(dungeon >= lastDungeon){
							lastDungeon = dungeon;
							lastStage = stage;
						}
						
						// The entry 1→1 from the reset is still present, so a stored pair for
						// dungeon 1 overwrites it, and a string without dungeon 1 keeps it.
						if(!levelProgress.ContainsKey(dungeon)){
							levelProgress.Add(dungeon, stage);
						}
						else{
							levelProgress[dungeon] = stage;
						}
					}
				}
			}
			if(levelProgress.Count > 0){
				// If no pair was valid, lastDungeon and lastStage still hold 1, so the position
				// falls back to 1-1.
				currentLevel[MAP_INDEX] = lastDungeon;
				currentLevel[STAGE_INDEX] = lastStage;
			}else{
				levelProgress.Add(1, 1);
				currentLevel[MAP_INDEX] = 1;
				currentLevel[STAGE_INDEX] = 1;
			}
			
		}
		
		value = userProfileMgr.GetKeyPairConfig(heroKey + "_NewDungeon");
		newDungeon = (value == null) ? 0 : int.Parse(value);
		
		value = userProfileMgr.GetKeyPairConfig(heroKey + "_CoinTotal");
		coins = (value == null) ? coins : int.Parse(value);
		
		// Gems use a key with no hero prefix, so every profile in the same store shares one total.
		value = userProfileMgr.GetKeyPairConfig("GemTotal");
		
		gems = (value == null) ? gems : int.Parse(value);
		value = userProfileMgr.GetKeyPairConfig(heroKey + "_UnlockNotificationLevel");
		unlockNoteLevel = (value == null) ? unlockNoteLevel : int.Parse(value);
		
		value = userProfileMgr.GetKeyPairConfig(heroKey + "_UnlockNotificationDungeon");
		unlockNoteDungeon = (value == null) ? unlockNoteDungeon : int.Parse(value);
		
		Debug.Log("Completely load " +  heroKey + " profile");
		
	}
	
	
	/// <summary>
	/// Reads the stored level straight from the store rather than from the loaded dictionaries; an
	/// absent value asks config for level -1, as LoadUnitLevel does.
	/// </summary>
	public ObjectLevelDefinition GetCurrectLevel(Configuration config, string key)
	{
		string value = userProfileMgr.GetKeyPairConfig(heroKey + "_" + key);
		int level = (value == null) ? -1 : int.Parse(value);
		return config.GetSpecificLevel(key, level);
	}
	
	
	/// <summary>
	/// Writes every part of the profile in turn; lists are reset before being refilled so that
	/// removed entries do not linger. SaveSelectedArmy's result is not checked, so when it refuses,
	/// the summon lists keep their stored contents while everything else is still written.
	/// </summary>
	public void SaveUserProfile()
	{
		
		Debug.Log("Start save " + heroKey + " profile");
		
		
		userProfileMgr.AddKeyPairConfig(heroKey + "_" + heroKey, heroLevel.ToString());
		
		// SelectedSP is written here without the slot-limit check that SaveSelectedSP applies.
		userProfileMgr.ResetListConfig(heroKey + "_SelectedSP");
		
		var list = selectedSP;
		for (int i = 0; i < list.Count; i++) {
			userProfileMgr.AddListConfig(heroKey + "_SelectedSP", list[i]);	
		}
		
		
		
		
		foreach(KeyValuePair<string, ObjectLevelDefinition> element in spLevel){
			
			userProfileMgr.AddKeyPairConfig(heroKey + "_" +  element.Key, element.Value.LevelNum);
		}
		
		foreach (KeyValuePair<string, ObjectLevelDefinition> element in allAutoHeroLevel)
		{
			
			userProfileMgr.AddKeyPairConfig(heroKey + "_" + element.Key, element.Value.LevelNum);
		}
		
		SaveSelectedArmy();
		
		
		// SP, auto hero, army and support levels all use the heroKey + "_" + key pattern, so a key
		// in two dictionaries writes the same entry and the later loop wins.
		foreach(KeyValuePair<string, ObjectLevelDefinition> element in allArmyLevel){
			
			userProfileMgr.AddKeyPairConfig(heroKey + "_" + element.Key,element.Value.LevelNum.ToString());
		}
		
		SaveUsedItem();
		SaveBeforeGameItemQty();
		SaveSlotItemKey();
		SaveInGameQty();
		
		
		foreach (KeyValuePair<string, ObjectLevelDefinition> element in allSupportLevel)
		{
			userProfileMgr.AddKeyPairConfig(heroKey + "_" + element.Key,element.Value.LevelNum.ToString());
		}
		
		SaveLevelProgress();
		
		
		userProfileMgr.AddKeyPairConfig(heroKey + "_CoinTotal", coins.ToString());
		userProfileMgr.AddKeyPairConfig("GemTotal", gems.ToString());
		
		
		userProfileMgr.AddKeyPairConfig(heroKey + "_UnlockNotificationLevel", unlockNoteLevel.ToString());
		
		userProfileMgr.AddKeyPairConfig(heroKey + "_UnlockNotificationDungeon", unlockNoteDungeon.ToString());
		
		Debug.Log("Finish save " + heroKey + " profile");
		
		
	}
	
	/// <summary>
	/// Flattens progress into pairs, e.g. {1:10, 2:3} becomes "1,10,2,3"; the order does not matter
	/// to LoadUserProfile. Nothing is written when the map is empty.
	/// </summary>
	public void SaveLevelProgress()
	{
		if(levelProgress.Count > 0){
			List<string> pairs = new List<string>();
			foreach(int dungeon in levelProgress.Keys){
				pairs.Add(dungeon.ToString());
				pairs.Add(levelProgress[dungeon].ToString());
			}
			
			userProfileMgr.AddKeyPairConfig(heroKey + "_LevelProgress", string.Join(delimiter.ToString(), pairs.ToArray()));
		}
	}
	
	/// <summary>
	/// Returns false and writes nothing when more SP are selected than spSlotLimit allows, e.g. 3
	/// selected with a limit of 2.
	/// </summary>
	public bool SaveSelectedSP()
	{
		UserProfileManager manager = Manager.UserProfileManager;
		
		if(spSlotLimit < selectedSP.Count){
			Debug.Log("selected sp > slot limit");
			return false;
		}
		
		manager.ResetListConfig(heroKey + "_SelectedSP");
		
		for (int i = 0; i < selectedSP.Count; i++)
		{
			manager.AddListConfig(heroKey + "_SelectedSP", selectedSP[i]);
		}
		return true;
	}

	/// <summary>
	/// Rebuilds three stored lists. The summon list gets one entry per auto hero (its key, or
	/// "Lock" when its level is "-1"), then exactly four army entries padded with "Lock". For
	/// example, heroes [H, locked] with army [A,B] gives [H, Lock, A, B, Lock, Lock]. Army entries
	/// past the fourth are not written.
	/// </summary>
	public bool SaveSelectedArmy()
	{
		UserProfileManager manager = Manager.UserProfileManager;
		
		
		if(summonLimit < selectedArmy.Count){
			Debug.Log("selected army > summonLimit");
			return false;
		}
		
		manager.ResetListConfig(heroKey + "_SummonList");	
		
		manager.ResetListConfig(heroKey + "_AutoHeroSummonList");	
		manager.ResetListConfig(heroKey + "_ArmySummonList");	
		
		foreach (KeyValuePair<string, ObjectLevelDefinition> item in allAutoHeroLevel)
		{
			if(item.Value.LevelNum != "-1"){
				manager.AddListConfig(heroKey + "_AutoHeroSummonList", item.Key);
				manager.AddListConfig(heroKey + "_SummonList", item.Key);
			}
			else
			{
				manager.AddListConfig(heroKey + "_SummonList", "Lock");
			}
		}
		
		for (int i = 0; i < 4; i++) 
		{
			if (i < selectedArmy.Count)
			{
				manager.AddListConfig(heroKey + "_ArmySummonList", selectedArmy[i]);
				manager.AddListConfig(heroKey + "_SummonList", selectedArmy[i]);
			}
			else 
			{
				manager.AddListConfig(heroKey + "_SummonList", "Lock");	
			}
		}
		
		// Re-read from the store so that the in-memory list matches what was just written.
		selectedSummonArmy = manager.GetListConfig(heroKey + "_SummonList");
		return true;
	}
	
	/// <summary>
	/// Clears both stored slot lists, then writes each slot by index; a gap in the slot keys would
	/// make the indexer throw.
	/// </summary>
	public void SaveSlotItemKey()
	{
		for (int i = 0; i < 2; i++) 
		{
			userProfileMgr.ResetListConfig(heroKey + "_" + i + "_SlotItem");
		}
		
		
		for (int i = 0; i < slotItemKey.Count; i++) 
		{
			for (int j = 0; j < slotItemKey[i].Count; j++) 
			{
				userProfileMgr.AddListConfig(heroKey + "_" + i + "_SlotItem", slotItemKey[i][j]);
			}
		}
	}
	
	/// <summary>
	/// Overwrites each quantity key; keys no longer in the dictionary keep their old stored values.
	/// </summary>
	public void SaveInGameQty()
	{
		foreach (KeyValuePair<string, int> item in inGameItemQty)
		{
			userProfileMgr.AddKeyPairConfig(heroKey + "_" + item.Key + "_ItemQty", item.Value.ToString());
		}
	}
	
	public void SaveUsedItem()
	{
		userProfileMgr.ResetListConfig(heroKey + "_UsedItem");
		
		for (int i = 0; i < activatedItem.Count; i++) 
		{
			userProfileMgr.AddListConfig(heroKey + "_UsedItem", activatedItem[i]);
		}
	}
	
	/// <summary>
	/// Shares the "_ItemQty" key pattern with SaveInGameQty, which runs after this in
	/// SaveUserProfile and so wins when a key is in both.
	/// </summary>
	public void SaveBeforeGameItemQty()
	{
		foreach (KeyValuePair<string, int> item in beforeGameItemQty)
		{
			userProfileMgr.AddKeyPairConfig(heroKey + "_" + item.Key + "_ItemQty", item.Value.ToString());
		}
	}
	
	/// <summary>
	/// Looks up the stored level for each definition key and uses -1 when none is stored; config
	/// decides what level -1 yields. A non-integer stored value throws FormatException, and a
	/// repeated key throws on Add.
	/// </summary>
	private Dictionary<string, ObjectLevelDefinition> LoadUnitLevel (Configuration config, List<Definition> keyList)
	{
		Dictionary<string, ObjectLevelDefinition> ret = new Dictionary<string, ObjectLevelDefinition>();
		
		for (int i = 0; i < keyList.Count; i++) {
			
			string value = userProfileMgr.GetKeyPairConfig(heroKey + "_" + keyList[i].Key);
			int level = (value == null) ? -1 : int.Parse(value);
			ObjectLevelDefinition def = config.GetSpecificLevel(keyList[i].Key, level);
			
			ret.Add(keyList[i].Key, def);
		}
		
		return ret;
	}
}
