/*
 * Builds and runs the unit side of a match. On Start it finds its sibling components and preloads
 * unit prefabs, then spawns the home portal and the player hero, followed by environment units, an
 * enemy portal or an enemy hero depending on the game mode. Every spawn ends in the four-argument
 * UnitSpawn: it takes a preloaded or Resources-loaded prefab found through GetResourcePath,
 * configures the Character, registers it in the shared UnitCounter and deducts MP. Unit
 * destruction comes back through UnitDead, which updates playerWinLose and raises winLoseHandler.
 * In PVP, summon requests from the other side arrive through HandleRequestSummonUnit and are
 * validated before an enemy unit is spawned.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Process between element manager and player
/// 
/// Element mean force character that could be command by player, such as hero and creature
/// </summary>
public class UnitManager : MonoBehaviour
{
	/// <summary>
	/// Raised by UnitDead after every unit destruction, with no null check, so a subscriber must be
	/// attached before the first unit dies.
	/// </summary>
	public event WinLoseHandler winLoseHandler;
	/// <summary>
	/// Receives GameStart, HeroSummon and UnitSummon events. Start subscribes the item manager
	/// before any spawn, so every summon event reaches it and the final GameStart call has a
	/// listener.
	/// </summary>
	public event ItemEventHandler itemEventHandler;

	#region Class Constant
	
	public const string RESOURCE_PATH = "Unit/"; 					// where prefab hero
	public const string RESOURCE_ENEMY_DIR = "Unit/Enemy/"; 		// prefab enemy unit folder
	public const string RESOURCE_ARMY_DIR = "Unit/Army/"; 			// prefab army unit folder
	public const string RESOURCE_HERO_NAME = "Hero";
	public const string RESOURCE_CREATURE_NAME = "Creature";
	public const string RESOURCE_SUMMON_HERO_NAME = "Warrior";

	public const string KEY_PORTALA = "PortalA";
    public const string KEY_PORTALB = "PortalB";
	public const float ENEMY_SPAWN_X_POINT = 40.5f;
	public const float ARMY_SPAWN_X_POINT = -2.5f;
	private const float LANES_DIFF = 0.3f;	// the difference point of each unit that can spawn at same lane

	#endregion

	#region Instance Variable
	// ---------- Element Object ---------------

	private UnitCounter unitCounter;
	
	// ----------- References ------------------
	private DataSyncManager dataSyncManager;
	private ProgressBar progressBar;
	private EnvManager envManager;
	private DropItemsManager dropItemManager;
	private ItemManager itemManager;
	private WaveResolver waveResolver;
	private UserProfile userProfile;
	
	/// <summary>
	/// Prefabs keyed by definition key, filled by UnitPreload. UnitSpawn checks this dictionary
	/// first, so it must exist before any spawn.
	/// </summary>
	private Dictionary<string,UnityEngine.Object> preloadedUnit;
	private GameObject playerObjectParent;
	private GameObject enemyObjectParent;
	
	// -------------- data -----------------------
	
	private PlayerWinLose playerWinLose = PlayerWinLose.Normal;
	
	/// <summary>
	/// When this is already true at Start, preloading and all initial spawning are skipped and only
	/// the GameStart event is raised.
	/// </summary>
	private bool isSummonedFinish = false;
	private Hero summonedHero, summonedEnemyHero;
	/// <summary>
	/// Read by HeroSpawn to equip special attacks. Start and SetupPVP set it to the player's or the
	/// enemy's list just before each hero spawn, so the order of those two steps matters.
	/// </summary>
	private List<string> heroEquirpSP;
	private List<string> availableSummonList;
	
	private Character homePortal, enemyPortal;

	public bool tutorialMode;
	/// <summary>
	/// Handed to the UnitCounter constructor in Start.
	/// </summary>
	private string[] SUMMON_HERO_KEY = new string[] { "Slayer", "Gunner", "Mage" };
	/// <summary>
	/// Indexed by the int value of a Lanes enum member in GetNextSpawnPosition. With three entries,
	/// only enum values 0 to 2 are valid.
	/// </summary>
	private float[] LANES_Position = new float[] { 0.01f, 0.2f, 0.4f };
	#endregion
	
	#region Encapsulation Issue
	public UnitCounter UnitCounter {
		get {
			return this.unitCounter;
		}
		set {
			unitCounter = value;
		}
	}

	public bool IsSummonedHero {
		get {
			return this.isSummonedFinish;
		}
		set {
			isSummonedFinish = value;
		}
	}

	public Hero SummonedHero {
		get {
			return this.summonedHero;
		}
		set {
			summonedHero = value;
		}
	}

	public Hero SummonedEnemyHero {
		get {
			return this.summonedEnemyHero;
		}
		set {
			summonedEnemyHero = value;
		}
	}

	public List<string> AvailableSummonList {
		get {
			return this.availableSummonList;
		}
		set {
			availableSummonList = value;
		}
	}

	public Character HomePortal {
		get {
			return this.homePortal;
		}
		set {
			homePortal = value;
		}
	}
	
	public Character EnemyPortal {
		get {
			return this.enemyPortal;
		}
		set {
			enemyPortal = value;
		}
	}
	
	public ProgressBar ProgressBar {
		get {
			return this.progressBar;
		}
		set {
			progressBar = value;
		}
	}
	#endregion
	
	public void Start() {
		GameObject pBarObj = GameObject.Find("ProgressBar");
		if (pBarObj) {
			progressBar = pBarObj.GetComponent<ProgressBar>();
		}
		envManager = GetComponent<EnvManager>();
		waveResolver = GetComponent<WaveResolver>();
		dropItemManager = GetComponent<DropItemsManager>();
		itemManager = GetComponent<ItemManager>();
		// Subscribed before any spawn so the HeroSummon and UnitSummon events raised below reach
		// the item manager.
		itemEventHandler += itemManager.ItemEventListener;
		ReviveManager reviveManager = GetComponent<ReviveManager>();
		
		playerObjectParent = GameObject.Find(RESOURCE_PATH+"Player");
		enemyObjectParent = GameObject.Find(RESOURCE_PATH+"Enemy");
		
		// Created before any spawn, because UnitSpawn registers every unit in this counter.
		unitCounter = new UnitCounter(SUMMON_HERO_KEY);

		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		availableSummonList = userProfile.SelectedArmy;

		if (!isSummonedFinish) {

			// Must run before the first UnitSpawn, which looks up preloadedUnit. It reads
			// availableSummonList, which is assigned just above.
			UnitPreload();

            Definition portalDef = Manager.EnvUnitConfig.GetDefinitionByInternalKey(KEY_PORTALA);
			// The home portal is spawned for the player under the name KEY_PORTALA. UnitDead
			// treats the loss of a player unit with that name as a defeat.
			this.homePortal = UnitSpawn(KEY_PORTALA, portalDef, new Vector3(ARMY_SPAWN_X_POINT, 0, 1.5f), UnitOwner.Player).GetComponent<Character>();
			homePortal.isMainUnit = true;
			homePortal.beforeDeadEvent += reviveManager.StartReviveProcess;

			//-- Prepare Hero

			this.heroEquirpSP = userProfile.SelectedSP;

			//-- Prepare army
			string heroKey = userProfile.HeroKey;
			
			// Spawned after heroEquirpSP holds the player's special-attack list, so the player's
			// selection is equipped.
			this.summonedHero = HeroSpawn(heroKey, new Vector3( 0.5f, 0, 0));

			// The hero and the home portal both hand their pre-death moment to the revive manager.
			this.summonedHero.beforeDeadEvent += reviveManager.StartReviveProcess;
			
			switch (userProfile.GameMode)
			{
			case GamePlayMode.PVE :
				if(!tutorialMode) {
					ArrayList envUnitList = Manager.EnvUnitConfig.EnvUnitList;
					for(int i = 0; i < envUnitList.Count; i++)
					{
						portalDef = (Definition)envUnitList[i];
						// Only environment units whose profile level is not "-1" are spawned.
						// Their x and y come from attributes parsed with the invariant culture,
						// and y doubles as the depth, e.g. spawnPosY 1.5 gives (x, 1.5, 1.5).
						if (userProfile.AllArmyLevel[portalDef.Key].LevelNum != "-1") {
							float x = float.Parse(portalDef.GetAttributeValue("spawnPosX"), CultureInfo.InvariantCulture);
							float y = float.Parse(portalDef.GetAttributeValue("spawnPosY"), CultureInfo.InvariantCulture);
							Vector3 position = new Vector3( x, y, y);
							UnitSpawn( GetNextSummonUnitName(UnitOwner.Player, portalDef.Key), portalDef, position, UnitOwner.Player);
						}
					}
				}
				
				portalDef = Manager.EnvUnitConfig.GetDefinitionByInternalKey(KEY_PORTALB);
				// Named KEY_PORTALB. UnitSpawn scales this unit to the current dungeon, and
				// UnitDead ends the match as a win when it dies.
				this.enemyPortal = UnitSpawn(KEY_PORTALB, portalDef, new Vector3(42, 2.5f, 1.5f), UnitOwner.Enemy).GetComponent<Character>();
				
				break;
			case GamePlayMode.PVP:
				SetupPVP();
				// Remote summon requests are routed to HandleRequestSummonUnit only in PVP.
				Manager.PhotonNetworkManager.CustomEventHandler += HandleRequestSummonUnit;
				break;
			case GamePlayMode.FakePVP :
				portalDef = Manager.EnvUnitConfig.GetDefinitionByInternalKey(KEY_PORTALA);
				// The enemy base reuses the KEY_PORTALA definition and name but is owned by Enemy
				// at x 41. UnitDead counts its death as a win.
				UnitSpawn( KEY_PORTALA, portalDef, new Vector3(41, 0 , 1.5f), UnitOwner.Enemy );
				
				waveResolver.enabled = false;
				
				PVPProfile enemyProfile = Manager.UserProfileManager.EnemyProfile;
				
				// The enemy's special-attack list is swapped in before the enemy hero is spawned.
				// Its position is the player's spawn point mirrored to the other side by the
				// environment manager.
				this.heroEquirpSP = enemyProfile.SelectedSP;
				this.summonedEnemyHero = HeroSpawn(enemyProfile.HeroKey, envManager.ConvertPositionToOtherSide(UnitOwner.Player
													, new Vector3( ARMY_SPAWN_X_POINT, 0, 1) ), UnitOwner.Enemy);
				break;
			}
			
			isSummonedFinish = true;
			Debug.Log( "Finish load UnitManager ");
		}
		// Raised even when isSummonedFinish skipped all spawning.
		itemEventHandler(GameEventType.GameStart, this, null);
	}
	
	/// <summary>
	/// Sets up the PVP enemy side. This mirrors the FakePVP branch of Start, but the enemy hero is
	/// mirrored from (0.5, 0, 0) and also listens for special-attack requests. The host then
	/// enables DataSyncManager and gives the enemy hero its own position as target, while a client
	/// stops position sync of its own hero and adds a client sync component. This needs
	/// summonedHero to be spawned already, which Start does before calling it.
	/// </summary>
	void SetupPVP() {
		Definition envUnitDef = Manager.EnvUnitConfig.GetDefinitionByInternalKey( KEY_PORTALA );
		envUnitDef = Manager.EnvUnitConfig.GetDefinitionByInternalKey( KEY_PORTALA );
		UnitSpawn( KEY_PORTALA, envUnitDef, new Vector3(41, 0 , 1.5f), UnitOwner.Enemy );

		waveResolver.enabled = false;

		PVPProfile enemyProfile = Manager.UserProfileManager.EnemyProfile;
		
		this.heroEquirpSP = enemyProfile.SelectedSP;
		this.summonedEnemyHero = HeroSpawn(enemyProfile.HeroKey, envManager.ConvertPositionToOtherSide(UnitOwner.Player
	                                    , new Vector3(0.5f, 0, 0) ), UnitOwner.Enemy);
		Manager.PhotonNetworkManager.CustomEventHandler += summonedEnemyHero.HandleRequestSpecialAttack;
		if (Manager.PhotonNetworkManager.IsHost()) {
			summonedEnemyHero.TargetPos = summonedEnemyHero.transform.position;
			dataSyncManager = GetComponent<DataSyncManager>();
			dataSyncManager.enabled = true;
		} else {
			summonedHero.SyncPosition = false;
			gameObject.AddComponent<DataSyncManagerClient>();
		}
	}
	
	// ---------------- Unit Functional Process -------------------
	public Hero HeroSpawn( string key, Vector3 spawnPosition)
	{
		return HeroSpawn(key, spawnPosition, UnitOwner.Player);
	}
	
	/// <summary>
	/// Looks up the hero definition in the army config, spawns it named "Hero_" plus the key, and
	/// marks it as a main unit. It equips heroEquirpSP through SpConfig and raises HeroSummon with
	/// the hero and its definition. It returns null when UnitSpawn produced no object.
	/// </summary>
	public Hero HeroSpawn( string key, Vector3 spawnPosition, UnitOwner owner)
	{
		string unitName;
		Definition unitDef;
		
		unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);
		unitName = "Hero_"+key;
		GameObject heroObject = UnitSpawn(unitName, unitDef, spawnPosition, owner);
		if (heroObject == null) {
			return null;
		}
		Hero hero = heroObject.GetComponent<Hero>();
		hero.HeroKey = key;
		hero.isMainUnit = true;
		
		// initial property and equip sp
		Manager.SpConfig.SetupConfig(unitDef, hero, heroEquirpSP);
		
		itemEventHandler(GameEventType.HeroSummon, this, Utils.Hash(RESOURCE_HERO_NAME, hero, "UnitDef", unitDef ));
		return hero;
	}

	/// <summary>
	/// Player-side summon in which both the unit name and the lane position are derived from the
	/// definition.
	/// </summary>
	public GameObject UnitSpawn( string summonKey )		// use for automatic summon hero
	{
		Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(summonKey);
		return UnitSpawn( GetNextSummonUnitName(UnitOwner.Player, unitDef.Key), unitDef, GetNextSpawnPosition(unitDef, UnitOwner.Player), UnitOwner.Player);
	}

	public GameObject UnitSpawn( string summonKey, Vector3 position, UnitOwner owner)
	{
		Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(summonKey);
		return UnitSpawn(unitDef, position, owner);
	}

	/// <summary>
	/// The name comes from GetNextSummonUnitName for the given owner, so it does not collide with
	/// units already on that side.
	/// </summary>
	public GameObject UnitSpawn( Definition unitDef, Vector3 position, UnitOwner owner)
	{
		string spawnName = GetNextSummonUnitName(owner, unitDef.Key);
		return UnitSpawn( spawnName, unitDef, position, owner);
	}
	
	/// <summary>
	/// Instantiates and configures one unit. It sets the Character's keys, type, owner and mode,
	/// then applies a level-based config and MP cost for the player side. Enemy units instead get
	/// PVE event wiring or, outside PVE, mirroring and layers. Every unit is hooked to UnitDead and
	/// announced as UnitSummon.
	/// </summary>
	public GameObject UnitSpawn( string spawnName, Definition unitDef, Vector3 position, UnitOwner owner)
	{
		Debug.Log( "Unit spawn! unit name : "+spawnName+", owner : "+owner+", key: "+unitDef.Key );
		
		// The path is computed even when a preloaded prefab is used, so the warning below can
		// print it.
		string resourcePath = GetResourcePath(unitDef, userProfile.GameMode, owner);
		
		GameObject unitObject = null;
		try {
			// A preloaded prefab with the same definition key takes precedence over loading from
			// Resources by path.
			if (preloadedUnit.ContainsKey(unitDef.Key)) {
				unitObject = (GameObject)GameObject.Instantiate(preloadedUnit[unitDef.Key]);
			} else {
				unitObject = (GameObject)GameObject.Instantiate(Resources.Load(resourcePath, typeof(GameObject)));
			}
			unitObject.name = spawnName;
 			unitObject.transform.position = position;
			
			Character characterRef = unitObject.GetComponent<Character>();
			
			characterRef.SummonKey = unitDef.Key;
			// Parsed case-insensitively. An unknown unitType throws ArgumentException, which the
			// catch below logs.
			characterRef.UnitType = (UnitType)Enum.Parse(typeof(UnitType), (string)unitDef.AttributeMap["unitType"],true);
			characterRef.SummonName = spawnName;
			characterRef.UnitOwner = owner;
			characterRef.GameMode = userProfile.GameMode;
			
			// Environment units such as portals are configured through the environment config
			// instead of the army config.
			IConfiguration configs = Manager.ArmyUnitConfig;
			if (!Manager.ArmyUnitConfig.IsUnitKey(unitDef.Key)) {
				configs = Manager.EnvUnitConfig;
			}
			// requireMP is optional and defaults to 0, so units without it cost nothing.
			int requiredMP = 0;
			if (unitDef.AttributeMap.ContainsKey("requireMP")) {
				requiredMP = int.Parse(unitDef.GetAttributeValue("requireMP"));
			}
			switch(owner) {
			case UnitOwner.Player:
				unitCounter.AddSummonCounter(characterRef);

				// The level is stored under hero key plus "_" plus unit key, e.g. "H_U". When
				// nothing is stored, the unit is set up at level 1.
				string unitLevel = Manager.UserProfileManager.GetKeyPairConfig(userProfile.HeroKey+"_"+unitDef.Key);
				int level = unitLevel == null? 1:int.Parse(unitLevel);
				characterRef = configs.SetupConfig(unitDef, characterRef, level);
				
				unitObject.transform.parent = playerObjectParent.transform;
				
				// MP is deducted here without any check, so callers rely on AbleSummonUnit
				// beforehand.
				MPGenerator.PlayerMP -= requiredMP;
				
				break;
			case UnitOwner.Enemy:
				unitObject.transform.parent = enemyObjectParent.transform;
				unitCounter.AddSummonCounter(characterRef);
				// In PVE, enemy deaths feed item drops and the progress bar, and their destruction
				// feeds the wave resolver, in addition to UnitDead.
				if (userProfile.GameMode == GamePlayMode.PVE) {
					
					// register event
					characterRef.unitDeadEvent += dropItemManager.DropItem;
					characterRef.unitDeadEvent += progressBar.UnitDead;
					characterRef.unitDestroyEvent += waveResolver.UnitDead;
					
					// Only the unit named KEY_PORTALB is configured with the current dungeon as
					// its level; other PVE enemies use the default setup.
					if (spawnName == KEY_PORTALB) {
						int currentDungeon = userProfile.CurrentDungeon;
						characterRef = configs.SetupConfig( unitDef, characterRef, currentDungeon);
					} else {
						characterRef = configs.SetupConfig( unitDef, characterRef);
					}
						
					// Bounds are applied to the parent object, which at this point is
					// enemyObjectParent.
					envManager.BoundInMap(characterRef.transform.parent.gameObject, 0, EnvManager.STAGE_BOUNDARY_OFFSET);
				} else {
					// Outside PVE, enemy units take their level from the enemy profile, face the
					// other way and get enemy layers.
					PVPProfile enemyProfile = Manager.UserProfileManager.EnemyProfile;
					level = enemyProfile.SelectedSummonArmyLevel[unitDef.Key];
					characterRef = configs.SetupConfig(unitDef, characterRef, level);
					
					characterRef.InverseDirection = true;
					Vector3 reverseScale = characterRef.transform.localScale;
					// Negating x mirrors the sprite, e.g. a scale of (1, 1, 1) becomes (-1, 1, 1).
					reverseScale.x *= -1;
					characterRef.transform.localScale = reverseScale;
					
					
					Collider[] colliderList = characterRef.GetComponentsInChildren<Collider>();
					foreach (Collider collider in colliderList) {
						collider.gameObject.layer = LayerMask.NameToLayer("Enemy Sight");
					}
					// Set after the loop, so the root ends on Enemy Body even if it carries a
					// collider that the loop gave Enemy Sight.
					characterRef.gameObject.layer = LayerMask.NameToLayer("Enemy Body");
					MPData mpData = Manager.UserProfileManager.EnemyProfile.MpData;
					// The MP data is reduced and then assigned back to the profile so the new
					// value is stored there.
					mpData.CurrentMP -= requiredMP;
					Manager.UserProfileManager.EnemyProfile.MpData = mpData;
				}
				

				break;
			}

			
			// Every spawned unit, whoever owns it, reports its destruction to UnitDead.
			characterRef.unitDestroyEvent += UnitDead;
			
			itemEventHandler(GameEventType.UnitSummon, this, Utils.Hash("Character", characterRef, "UnitDef", unitDef));
			
		} catch (ArgumentException e) {
			Debug.LogWarning("EXCEPTION :"+e.Message+"\n"+unitDef.AttributeMap["unitType"]+" "+owner+"\nResource load: "+resourcePath);
		}
		
		return unitObject;
	}
	
	public bool AbleSummonUnit(string key) {
		return AbleSummonUnit(UnitOwner.Player, key);
	}
	
	/// <summary>
	/// The key "Lock" is never summonable. The player needs strictly more MP than requireMP and
	/// must also pass the counter's spawn check; the enemy needs only at least requireMP. With
	/// requireMP 50 and 50 MP, the player is refused and the enemy is allowed.
	/// </summary>
	public bool AbleSummonUnit(UnitOwner unitOwner, string key) {
		if (key == "Lock") return false;
		Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);
		float currentMP = 0;
		if (unitOwner == UnitOwner.Player) {
			currentMP = MPGenerator.PlayerMP;
			return (currentMP > float.Parse((string)unitDef.AttributeMap["requireMP"], CultureInfo.InvariantCulture)) && unitCounter.IsValidSpwan(unitDef.Key);
		} else {
			currentMP = Manager.UserProfileManager.EnemyProfile.MpData.CurrentMP;
			return (currentMP >= float.Parse((string)unitDef.AttributeMap["requireMP"], CultureInfo.InvariantCulture));
		}
	}
	
	/// <summary>
	/// Picks the owner's spawn x, then a lane height plus a random offset, and uses that height as
	/// the depth too. For lane value 1 it returns (-2.5, y, y) for the player, with y between 0.2
	/// and 0.5.
	/// </summary>
	public Vector3 GetNextSpawnPosition(Definition unitDef, UnitOwner unitOwner) {
		float spawnX, laneY;
		float depth = 0.0f;
		string lanes = unitDef.GetAttributeValue("lanes").ToUpper();
		
		spawnX = ARMY_SPAWN_X_POINT;
		if (unitOwner == UnitOwner.Enemy) {
			spawnX = ENEMY_SPAWN_X_POINT;
		}
		
		// The attribute is upper-cased and then parsed case-sensitively, so only all-upper-case
		// enum names can match.
		Lanes laneEnum = (Lanes)Enum.Parse(typeof(Lanes), lanes);
		laneY = LANES_Position[(int)laneEnum] + UnityEngine.Random.Range(0, LANES_DIFF);

		depth = laneY;

		return new Vector3(spawnX, laneY, depth);
	}
	
	/// <summary>
	/// Builds "Summon_" plus the owner's summon count padded to two digits plus "_" plus the key,
	/// and bumps the number until the name is unused. With a count of 3 and "Summon_03_X" taken, it
	/// returns "Summon_04_X". Counts over 99 print in full, e.g. "Summon_120_X".
	/// </summary>
	public string GetNextSummonUnitName(UnitOwner owner, string summonKey) {
		Dictionary<string,Character> summonList = (owner == UnitOwner.Player)? unitCounter.PlayerSpawnList : unitCounter.EnemySpawnList;
		int currentSummoned = (owner == UnitOwner.Player)? unitCounter.PlayerSummonCount : unitCounter.EnemySummonCount;
		
		string newUnitName = "Summon_"+currentSummoned.ToString("00")+"_"+summonKey;
		int addOn = 0;
		while (summonList.ContainsKey(newUnitName)) {	// sometime summoned may get the same name with other unit
			addOn++;
			newUnitName = "Summon_"+(currentSummoned + addOn).ToString("00")+"_"+summonKey;
		}
		return newUnitName;
	}
	
	/// <summary>
	/// Chooses a Resources path by unit type: heroes by level sprite type (with a Fake variant for
	/// FakePVP enemies), summoned heroes under Warrior, and units, bases, environment and item
	/// summons under Creature. Any PVE enemy finally has its path replaced by one under the enemy
	/// folder.
	/// </summary>
	private string GetResourcePath( Definition unitDef, GamePlayMode playMode, UnitOwner owner)
	{
		string resourcePath = null;
			
		string summonKey = unitDef.Key;
		if (unitDef.AttributeMap["resourceName"] != null) {
			summonKey = unitDef.GetAttributeValue("resourceName");
			
			Debug.Log("GetResourcePath summonKey = "+summonKey);
		}
		
		resourcePath = RESOURCE_ARMY_DIR + unitDef.Key + "/" +unitDef.Key;
		
		string unitTypeName = (string)unitDef.AttributeMap["unitType"] ;
		UnitType unitType = (UnitType)Enum.Parse(typeof(UnitType), unitTypeName, true);
		if (unitType == UnitType.Hero )
		{
			
			
            int heroLevel = userProfile.HeroLevel;
            if (owner == UnitOwner.Enemy) {
				heroLevel = Manager.UserProfileManager.EnemyProfile.SelectedSummonArmyLevel[unitDef.Key];
			}
            // Levels are 1-based, so level 1 reads LevelArray[0].
            ObjectLevelDefinition levelDef = unitDef.LevelArray[heroLevel-1] as ObjectLevelDefinition;
			
			string heroSpriteType = "A";
			if(levelDef.HasAttribute("heroSpriteType"))
			{
				heroSpriteType = levelDef.GetAttributeValue("heroSpriteType");
			}
			
			// Only an enemy hero in FakePVP uses the Fake folder; e.g. key K with sprite "A" gives
			// "Unit/Army/Hero/K/Fake/A/Hero" instead of "Unit/Army/Hero/K/A/Hero".
			if (playMode != GamePlayMode.FakePVP || owner == UnitOwner.Player) {
				resourcePath = "Unit/Army/Hero/"+unitDef.Key+"/" 
					+heroSpriteType+"/Hero";
			} else {
				resourcePath = "Unit/Army/Hero/"+unitDef.Key+"/Fake/" 
					+heroSpriteType+"/Hero";
			}
			
			
			
		}
		else if (unitType == UnitType.SummonHero)
		{
			
			
			string heroSpriteType = "A";
			
			// The player's own auto-hero level definition decides the sprite type. Only a PVP
			// enemy switches to the enemy profile's level for that key.
			ObjectLevelDefinition unitLevelDef = userProfile.AllAutoHeroLevel[unitDef.Key];
			
			if (playMode == GamePlayMode.PVP && owner == UnitOwner.Enemy) {
				int level = Manager.UserProfileManager.EnemyProfile.SelectedSummonArmyLevel[unitDef.Key];
				unitLevelDef = (ObjectLevelDefinition)unitDef.LevelArray[level-1];
			}
			
			if(unitLevelDef.HasAttribute("heroSpriteType"))
			{
				heroSpriteType = unitLevelDef.GetAttributeValue("heroSpriteType");
				Debug.Log("heroSpriteType - " +heroSpriteType);
			}
				resourcePath = "Unit/Army/Warrior/"+unitDef.Key+"/"
				+heroSpriteType+"/Warrior";
			
			
		}
		else if (unitType == UnitType.SummonUnit || unitType == UnitType.Base || unitType == UnitType.EnvUnit || unitType == UnitType.ItemSummon)
		{
			
			resourcePath = "Unit/Army/Creature/"+unitDef.Key+"/"
				+unitDef.Key;
			
		}
		else {
			resourcePath = RESOURCE_ARMY_DIR + unitDef.Key + "/" + unitDef.Key;
		}
		
		// PVE enemies use the part of the key after the first underscore, e.g. key "P_Q" gives
		// "Unit/Enemy/Q/Q". A key without an underscore is used whole.
		if (owner == UnitOwner.Enemy && playMode == GamePlayMode.PVE)
		{
			string[] keyParts = unitDef.Key.Split(new char[] {'_'});
			string unitKey = keyParts.Length > 1? keyParts[1] : unitDef.Key;
			resourcePath = RESOURCE_ENEMY_DIR + unitKey + "/" + unitKey;
		}

		return resourcePath;
		
	}
	
	/// <summary>
	/// Loads prefabs for the player's selected army, and for the PVE case every distinct army in
	/// the current stage's waves, into preloadedUnit. It also loads the special-attack prefabs of
	/// the player hero and, in PVP, of the enemy hero. Any failure is logged and rethrown, which
	/// stops the rest of Start.
	/// </summary>
	private bool UnitPreload()
	{

		try {
			List<Definition> definitionList = new List<Definition>();
			preloadedUnit = new Dictionary<string, UnityEngine.Object>();
			foreach (string key in availableSummonList)
			{
				if (key.Equals("Lock")) continue;
				Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key);
				definitionList.Add(unitDef);
			}
			
			string resourcePath;
			foreach(Definition def in definitionList)
			{
				resourcePath = GetResourcePath( def, userProfile.GameMode, UnitOwner.Player );
				
				// Dictionary.Add throws on a repeated key, so the player list and wave armies must
				// not share a definition key. The catch below logs and rethrows that.
				preloadedUnit.Add(def.Key, Resources.Load( resourcePath, typeof(GameObject) ));
			}
			
			//============= Load Enemy	========================
	
			if (userProfile.GameMode == GamePlayMode.PVE) {
				definitionList = new List<Definition>();
	
				LevelConfiguration levelConfig = Manager.LevelConfig;
				int playLevel = Manager.DungeonConfig.GetStageLevel(userProfile.CurrentDungeon, userProfile.CurrentStage);
				LevelDefinition levelDef = levelConfig.GetLevel(playLevel) ;
				
				for (int i = 0; i < levelDef.WaveList.Count; i++)
				{					
			       	WaveDefinition waveDef = (WaveDefinition)levelDef.WaveList[i];
					for (int j = 0; j < waveDef.ArmyList.Count; j++)
					{
						// The same army can appear in several waves; it is listed only once so
						// each prefab is loaded once.
						if (!definitionList.Contains((Definition)waveDef.ArmyList[j]))
						{
							definitionList.Add((Definition)waveDef.ArmyList[j]);
						}
					}
					
				}
				
				foreach(Definition def in definitionList)
				{
					resourcePath = GetResourcePath( def, userProfile.GameMode, UnitOwner.Enemy );
					preloadedUnit.Add(def.Key, Resources.Load( resourcePath, typeof(GameObject) ));
				}
			}
	//		===================== Sp Preload ===================
			ObjectLevelDefinition unitLevelDef = Manager.ArmyUnitConfig.GetSpecificLevel(userProfile.HeroKey, userProfile.HeroLevel);

			string heroSpriteType = "A";
			if(unitLevelDef.HasAttribute("heroSpriteType"))
			{
				heroSpriteType = unitLevelDef.GetAttributeValue("heroSpriteType");
			}
			// The special-attack prefabs are loaded by path, but the results are not stored
			// anywhere.
			for (int i = 0; i < userProfile.SelectedSP.Count; i++) {
				Definition spDef = Manager.SpConfig.GetDefinitionByInternalKey(userProfile.SelectedSP[i]);
				resourcePath = RESOURCE_ARMY_DIR + "Hero/"+userProfile.HeroKey+"/" + heroSpriteType + "/" 
								+ spDef.GetAttributeValue("resourceName");
				Resources.Load( resourcePath, typeof(GameObject) );
			}

			if (userProfile.GameMode == GamePlayMode.PVP) {
				PVPProfile enemyProfile = Manager.UserProfileManager.EnemyProfile;
				
				// The enemy hero's sprite type comes from the enemy profile's level for its hero
				// key, mirroring the player branch above.
				int heroLevel = enemyProfile.SelectedSummonArmyLevel[enemyProfile.HeroKey];
				unitLevelDef = Manager.ArmyUnitConfig.GetSpecificLevel(enemyProfile.HeroKey, heroLevel);

				heroSpriteType = "A";
				if(unitLevelDef.HasAttribute("heroSpriteType"))
				{
					heroSpriteType = unitLevelDef.GetAttributeValue("heroSpriteType");
				}
				for (int i = 0; i < enemyProfile.SelectedSP.Count; i++) {
					Definition spDef = Manager.SpConfig.GetDefinitionByInternalKey(enemyProfile.SelectedSP[i]);
					resourcePath = RESOURCE_ARMY_DIR + "Hero/"+enemyProfile.HeroKey+"/" + heroSpriteType + "/" 
									+ spDef.GetAttributeValue("resourceName");
					Resources.Load( resourcePath, typeof(GameObject) );
				}
			}
			
			return true;
		
		} catch(Exception e) {
			Debug.LogError("** Unit preload "+e.Message);
			throw e;
		}
	}
	
	// --------------- Unit Events ------------------
	public void UnitDead(object sender) {
		// The sender must be a Character, since it is cast without a check.
		Debug.Log("One of unit dead : "+((Character)sender).SummonName);
		Character unit = (Character)sender;
		
		// The counter is updated before the end-of-match checks below read EnemySpawnList.
		unitCounter.ReduceSummonCounter(unit);
		
		// Only the PVP host with a sync manager pushes the unit's state to the other side.
		if (userProfile.GameMode == GamePlayMode.PVP && Manager.PhotonNetworkManager.IsHost() 
			&& dataSyncManager!=null) {		
			dataSyncManager.SyncSingleUnit(unit.UnitOwner, unit);
		}
		
		
		// Only the first decisive death changes the result while it is still Normal. The check
		// after this block can still override it.
		if (playerWinLose == PlayerWinLose.Normal) {
			if (unit.UnitOwner == UnitOwner.Player) {
				if (unit.SummonName.Equals(summonedHero.SummonName) || unit.SummonName.Equals(KEY_PORTALA)) {
					playerWinLose = PlayerWinLose.Lose;
				}
			} else if (unit.SummonName.Equals(KEY_PORTALA)) {
				playerWinLose = PlayerWinLose.Win;
			} else if (userProfile.GameMode == GamePlayMode.PVP || userProfile.GameMode == GamePlayMode.FakePVP) {
				if (unit.SummonName.Equals(summonedEnemyHero.SummonName)) {
					playerWinLose = PlayerWinLose.Win;
				}
			}
		}
		
		// A single remaining enemy once all waves are finished, or the death of KEY_PORTALB,
		// forces a win even if a loss was recorded above. All remaining non-Base enemies are then
		// killed.
		if ((unitCounter.EnemySpawnList.Count == 1 && waveResolver.IsFinishWave) || unit.SummonName.Equals(KEY_PORTALB)) {
			playerWinLose = PlayerWinLose.Win;
			KillAllEnemy();
		}
		
		// Raised on every unit destruction, whether or not the result changed.
		winLoseHandler(this);
		
	}
	
	public void ProcessTimeUp() {
		// Overrides any earlier win or loss.
		playerWinLose = PlayerWinLose.Draw;
	}
	
	public PlayerWinLose CheckWinLose() {
		return playerWinLose;
	}
	
	public void StopWaveResolver() {
		if (this.waveResolver != null) {
			waveResolver.enabled = false;
		}
	}
	
	/// <summary>
	/// Broadcasts VICTORY or DEFEAT only when a player hero exists; a draw leads to DEFEAT here.
	/// </summary>
	public void GameFinish() {
		PlayMakerFSM.BroadcastEvent("GAME_OVER");

		StopWaveResolver();
		if (this.summonedHero != null) {
			if (playerWinLose == PlayerWinLose.Win) {
				PlayMakerFSM.BroadcastEvent("VICTORY");
			} else {
				PlayMakerFSM.BroadcastEvent("DEFEAT");
			}
		}
	}
	
	public void KillAllEnemy() {
		List<string> enemyKey = new List<string>(unitCounter.EnemySpawnList.Keys); // there is chance that CallChildUnit in list will remove some element in spawnList
		foreach (string key in enemyKey) {
			// Base-typed units, such as the portal, are left alone.
			if (unitCounter.EnemySpawnList[key].UnitType != UnitType.Base)
				unitCounter.EnemySpawnList[key].DealDamage(10000);
		}
	}
	
	/// <summary>
	/// Sends the end-of-match state to every unit on one side. Player-side ordinary units get
	/// VICTORY on a win or draw, else DEFEAT; on a loss the hero and Base-typed units get
	/// GO_TO_HELL. Enemy-side Base-typed units get GO_TO_HELL unless winLose is Win or Draw. Only
	/// the player call sets playerWinLose.
	/// </summary>
	public void BroadcastWinLoseEvent(UnitOwner unitOwner, PlayerWinLose winLose) {
		Dictionary<string,Character> characterList = new Dictionary<string, Character>();
		if (unitOwner == UnitOwner.Player) {
			// CheckWinLose and GameFinish later read this stored value.
			playerWinLose = winLose;
			characterList = unitCounter.PlayerSpawnList;
			foreach (KeyValuePair<string, Character> entry in characterList) {
				if (entry.Value != summonedHero && entry.Value.UnitType != UnitType.Base) 
				{
					if (playerWinLose == PlayerWinLose.Win || playerWinLose == PlayerWinLose.Draw) {
						entry.Value.Fsm.SendEvent("VICTORY");
					} else {
						entry.Value.Fsm.SendEvent("DEFEAT");
					}
				} else if (winLose == PlayerWinLose.Lose && entry.Value != null){
					entry.Value.Fsm.SendEvent("GO_TO_HELL");
				}
			}
		} else {
			characterList = unitCounter.EnemySpawnList;
			foreach (KeyValuePair<string, Character> entry in characterList) {
				if (entry.Value.UnitType != UnitType.Base) 
				{
					if (winLose == PlayerWinLose.Win || winLose == PlayerWinLose.Draw) {
						entry.Value.Fsm.SendEvent("VICTORY");
					} else {
						entry.Value.Fsm.SendEvent("DEFEAT");
					}
				} else {
					if (winLose == PlayerWinLose.Win || winLose == PlayerWinLose.Draw) {
						continue;
					}
					entry.Value.Fsm.SendEvent("GO_TO_HELL");
				}
			}
		}
	}
	
	/// <summary>
	/// Handles a remote summon request. Requests with missing or out-of-range parameters, too
	/// little enemy MP or a running cooldown are answered with AllowSummon false. Otherwise an
	/// enemy unit is spawned, its cooldown is restarted and the spawn position is returned.
	/// </summary>
	public void HandleRequestSummonUnit(byte eventCode, Hashtable evData) {
		// check code match
		if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SummonUnit, evData)) {		
			return;
		}

		// The response is the same Hashtable as evData, so removing the event code also changes
		// evData.
		Hashtable response = evData;
		response.Remove((int)ParamKeyBasic.EventCode);
		// CardIndex and ServerTimeTick are only checked for presence and are not used further.
		if (!evData.Contains((int)ParamKeySummonEvent.CardIndex) 
		    || !evData.Contains((int)ParamKeySummonEvent.ServerTimeTick)
		    || !evData.Contains((int)ParamKeySummonEvent.SummonIndex) 
		    || !evData.Contains((int)ParamKeySummonEvent.CoolDownTimerIndex)) {
			Debug.Log("request missing parameter");
			Debug.Log(!evData.Contains((int)ParamKeySummonEvent.CardIndex));
			Debug.Log(!evData.Contains((int)ParamKeySummonEvent.ServerTimeTick));
			Debug.Log(!evData.Contains((int)ParamKeySummonEvent.SummonIndex));
			Debug.Log(!evData.Contains((int)ParamKeySummonEvent.CoolDownTimerIndex));

			response[ParamKeySummonEvent.AllowSummon] = false;
			Manager.ResponseManager.SendResponseSummon(response);
			Debug.Log("fail");
			return;
		}
		
		PVPProfile enemyProfile = Manager.UserProfileManager.EnemyProfile;
		// Types are checked before unboxing to avoid an InvalidCastException. With three selected
		// units, an index of 3 or -1 is refused.
		if (!(evData[(int)ParamKeySummonEvent.SummonIndex] is int) || !(evData[(int)ParamKeySummonEvent.CoolDownTimerIndex] is int)
		    || !IsIndexInRange(enemyProfile.SelectedSummonArmy, (int)evData[(int)ParamKeySummonEvent.SummonIndex])
		    || !IsIndexInRange(enemyProfile.CoolDownTimer, (int)evData[(int)ParamKeySummonEvent.CoolDownTimerIndex])) {
			Debug.Log("request parameter out of range");
			response[ParamKeySummonEvent.AllowSummon] = false;
			Manager.ResponseManager.SendResponseSummon(response);
			return;
		}
		
		int unitIndex = (int)evData[(int)ParamKeySummonEvent.SummonIndex];
		int timerIndex = (int)evData[(int)ParamKeySummonEvent.CoolDownTimerIndex];
		string summonKey = enemyProfile.SelectedSummonArmy[unitIndex];
		if (AbleSummonUnit(UnitOwner.Enemy, summonKey)) {
			// A timer above zero refuses the request even when MP would suffice.
			if (enemyProfile.CoolDownTimer[timerIndex] > 0) {
				response[ParamKeySummonEvent.AllowSummon] = false;
				Manager.ResponseManager.SendResponseSummon(response);
				return;
			}
			Definition unitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(summonKey);
			
			string spawnName = GetNextSummonUnitName(UnitOwner.Enemy, unitDef.Key);
			Vector3 spawnPos = GetNextSpawnPosition(unitDef, UnitOwner.Enemy);
			// UnitSpawn deducts the enemy's MP for this unit.
			UnitSpawn(spawnName, unitDef, spawnPos, UnitOwner.Enemy);
			// The cooldown restarts from the unit's coolDownTime, and the profile is assigned back
			// so the new timer is stored.
			enemyProfile.CoolDownTimer[timerIndex] = float.Parse(unitDef.GetAttributeValue("coolDownTime"), CultureInfo.InvariantCulture);
			Manager.UserProfileManager.EnemyProfile = enemyProfile;
			
			response[ParamKeySummonEvent.AllowSummon] = true;
			response[ParamKeySummonEvent.SummonPosition] = spawnPos;
		} else {
			response[ParamKeySummonEvent.AllowSummon] = false;
		}
		
		Manager.ResponseManager.SendResponseSummon(response);
	}
	
	/// <summary>
	/// A null collection is out of range, and valid indices run from 0 to Count - 1, e.g. 0 to 2
	/// for a count of 3.
	/// </summary>
	private static bool IsIndexInRange(ICollection collection, int index) {
		return collection != null && index >= 0 && index < collection.Count;
	}
}
