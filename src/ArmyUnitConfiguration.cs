/*
 * Reads unit definitions from an XML asset and sorts them into lists by their unitType attribute.
 * It also copies a definition's combat, life, speed and drop values onto a Character and its
 * attack components. Awake loads once and sets DefinitionsLoaded, and each list getter reloads if
 * that flag is still false. SetupConfig applies base values first and then, when a level is given,
 * overwrites some of them from that level's entry. All numbers are parsed with the invariant
 * culture, so XML values must use a dot as the decimal separator.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ArmyUnitConfiguration : Configuration, IConfiguration {
	
	private const string KEY_UNIT_TYPE = "unitType";
	private const string KEY_DROP_ITEM_LIST = "DropList";
	private const string KEY_BASIC_ITEM = "BasicItem";
	private const string KEY_COINS = "Coins";
	private const string KEY_GEMS = "Gems";
	private const string KEY_MP = "MP";

	private const string KEY_UNLOCK_LEVEL = "unlockLevel";

	public TextAsset unitDefinitionXmlName;
	
	/// <summary>
	/// Each list comes from filterByAttributeMap. armyUnitList uses an empty search map, and the
	/// other three each use a single unitType value.
	/// </summary>
	private ArrayList armyUnitList;
	private ArrayList autoHeroList;
	private ArrayList summonableUnitList;
	private ArrayList enemyUnitList;
	
	private void Awake() {
		configType = ConfigType.ArmyUnit;
	
		LoadDefinitions();
	}

	public void LoadDefinitions() {
		this.DefinitionXMLName = unitDefinitionXmlName;
		base.ParseDefinitions();
		
		Dictionary<string, string> searchMap = new Dictionary<string, string>();
		armyUnitList = filterByAttributeMap(searchMap);
		
		// Enum.GetName gives the member's name as text, e.g. "SummonHero", which is the value
		// searched for in unitType.
		searchMap.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(UnitType), UnitType.SummonHero) );
		autoHeroList = filterByAttributeMap(searchMap);
		
		// Clearing is required: the previous unitType entry would otherwise remain, and Add would
		// throw ArgumentException on the duplicate key.
		searchMap.Clear();
		searchMap.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(UnitType), UnitType.SummonUnit) );
		summonableUnitList = filterByAttributeMap(searchMap);
		
		searchMap.Clear();
		searchMap.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(UnitType), UnitType.EnemyUnit) );
		enemyUnitList = filterByAttributeMap(searchMap);

		DefinitionsLoaded = true;
	}
	
	/// <summary>
	/// Compares without regard to case by upper-casing both sides, so "archer" matches a key
	/// "ARCHER". It reads armyUnitList directly, so definitions must already be loaded.
	/// </summary>
	public bool IsUnitKey(string key) {
		for(int i=0; i < armyUnitList.Count; i++) {
			if(key.ToUpper().Equals( ((Definition)armyUnitList[i]).Key.ToUpper() ) ){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Level -1 means base values only, and the level block below is skipped.
	/// </summary>
	public Character SetupConfig(Definition unitDef, Character paramChar) {
		return SetupConfig(unitDef, paramChar, -1);
	}

	public Character SetupConfig(Definition unitDef, Character paramChar, int level) {
		Character unit = paramChar;
		// Changes paramChar in place and returns the same object. Only components found on it have
		// their attributes read. An ArgumentException, such as float.Parse given a null value,
		// skips the remaining assignments and the partly filled unit is still returned. A
		// malformed number throws FormatException, which is not caught here.
		try {
			MeleeAttack	meleeAttack = paramChar.GetComponent<MeleeAttack>();
			RangedAttack rangedAttack = paramChar.GetComponent<RangedAttack>();
			PowerAttack powerAttack = paramChar.GetComponent<PowerAttack>();
			HealingSpell healingSpell = paramChar.GetComponent<HealingSpell>();
			
			/* Melee attack */
			if(meleeAttack != null) {
				// Base
				meleeAttack.Power = float.Parse(unitDef.GetAttributeValue("attackDamage"), CultureInfo.InvariantCulture);
				meleeAttack.CriticalRate = float.Parse(unitDef.GetAttributeValue("attackCritical"), CultureInfo.InvariantCulture);
				meleeAttack.interval = float.Parse(unitDef.GetAttributeValue("meleeIntervalTime"), CultureInfo.InvariantCulture);
			}
			
			/* Ranged attack */
			if(rangedAttack != null) {
				// Base
				rangedAttack.Power = float.Parse(unitDef.GetAttributeValue("rangeAtkDamage"), CultureInfo.InvariantCulture);
				rangedAttack.CriticalRate = float.Parse(unitDef.GetAttributeValue("rangeAtkCritical"), CultureInfo.InvariantCulture);
				rangedAttack.interval = float.Parse(unitDef.GetAttributeValue("rangeAtkIntervalTime"), CultureInfo.InvariantCulture);
			}
			
			/* Healing spell */
			if(healingSpell != null) {
				// Base
				healingSpell.Power = float.Parse(unitDef.GetAttributeValue("rangeHeal"), CultureInfo.InvariantCulture);
				healingSpell.CriticalRate = float.Parse(unitDef.GetAttributeValue("rangeHealCritical"), CultureInfo.InvariantCulture);
				healingSpell.interval = float.Parse(unitDef.GetAttributeValue("rangeHealIntervalTime"), CultureInfo.InvariantCulture);
			}
			
			/* Power Attack */
			if(powerAttack != null) {
				powerAttack.Power = float.Parse(unitDef.GetAttributeValue("powerAtkDamage"), CultureInfo.InvariantCulture);
				powerAttack.CriticalRate = float.Parse(unitDef.GetAttributeValue("powerAtkCritical"), CultureInfo.InvariantCulture);
				powerAttack.interval = float.Parse(unitDef.GetAttributeValue("powerAtkIntervalTime"), CultureInfo.InvariantCulture);
			}
			
			// Life
			unit.MaxHp = float.Parse(unitDef.GetAttributeValue("maxLife"), CultureInfo.InvariantCulture);
			// Hp starts full at the new MaxHp.
			unit.Hp = unit.MaxHp;
			
			unit.MoveSpeed = float.Parse(unitDef.GetAttributeValue("moveSpeed"), CultureInfo.InvariantCulture);
			
			// Skill
			if(unitDef.AttributeMap["resistCritical"] != null) {
				unit.ResistCritical = float.Parse(unitDef.GetAttributeValue("resistCritical"), CultureInfo.InvariantCulture);
			}
			
			// Item drop rate
			Dictionary<string,float> itemList = new Dictionary<string, float>();
			// Each attribute of the DropList child becomes one entry mapping its name to a parsed
			// float, e.g. "0.25" becomes 0.25. Without a DropList the unit gets an empty
			// dictionary, not null.
			if(unitDef.ChildObjectMap != null && unitDef.ChildObjectMap.ContainsKey(KEY_DROP_ITEM_LIST)) {
				Definition dropItemDef = (Definition)unitDef.ChildObjectMap[KEY_DROP_ITEM_LIST];
				foreach(String key in dropItemDef.AttributeMap.Keys) {
					itemList.Add(key, float.Parse((string)dropItemDef.AttributeMap[key], CultureInfo.InvariantCulture));
				}
			}
			unit.ItemList = itemList;

			Dictionary<string, Dictionary<string, string>> basicItemDict = new Dictionary<string, Dictionary<string, string>>();
			if(unitDef.ChildObjectMap != null && unitDef.ChildObjectMap.ContainsKey(KEY_BASIC_ITEM)) {
				Definition basicItemDef = (Definition)unitDef.ChildObjectMap[KEY_BASIC_ITEM];
				Definition coinsItemDef = (Definition)basicItemDef.ChildObjectMap[KEY_COINS];
				Definition gemsItemDef = (Definition)basicItemDef.ChildObjectMap[KEY_GEMS];
				Definition mpItemDef = (Definition)basicItemDef.ChildObjectMap[KEY_MP];

				// Coins, Gems and MP are each added only when the BasicItem child contains them,
				// as a string copy of their attributes.
				if(basicItemDef.ChildObjectMap.ContainsKey(KEY_COINS)) {
					basicItemDict.Add(KEY_COINS, getBasicItemDict(coinsItemDef));
				}

				if(basicItemDef.ChildObjectMap.ContainsKey(KEY_GEMS)) {
					basicItemDict.Add(KEY_GEMS, getBasicItemDict(gemsItemDef));
				}
				
				if(basicItemDef.ChildObjectMap.ContainsKey(KEY_MP)) {
					basicItemDict.Add(KEY_MP, getBasicItemDict(mpItemDef));
				}
			}
			unit.BasicItemDict = basicItemDict;

			// Level defintion
			if(level != -1) {
				// Levels start at 1: level 1 reads LevelArray[0]. In this block maxLife is
				// required. moveSpeed, resistCritical and attackDamage are applied only when
				// present. rangeAtkDamage, rangeHeal and powerAtkDamage are read whenever the
				// matching component exists. Critical rates and intervals keep their base values.
				ObjectLevelDefinition unitLevelDef = (ObjectLevelDefinition)unitDef.LevelArray[level-1];
				
				unit.MaxHp = float.Parse(unitLevelDef.GetAttributeValue("maxLife"), CultureInfo.InvariantCulture);
				unit.Hp = unit.MaxHp;
				
				if(unitLevelDef.GetAttributeValue("moveSpeed") != null)
					unit.MoveSpeed = float.Parse(unitLevelDef.GetAttributeValue("moveSpeed"), CultureInfo.InvariantCulture);
				
				if(unitLevelDef.GetAttributeValue("resistCritical") != null)
					unit.ResistCritical = float.Parse(unitLevelDef.GetAttributeValue("resistCritical"), CultureInfo.InvariantCulture);
				
				if(meleeAttack != null && unitLevelDef.GetAttributeValue("attackDamage") != null)
					meleeAttack.Power = float.Parse(unitLevelDef.GetAttributeValue("attackDamage"), CultureInfo.InvariantCulture);
				
				if(rangedAttack != null)
					rangedAttack.Power = float.Parse(unitLevelDef.GetAttributeValue("rangeAtkDamage"), CultureInfo.InvariantCulture);
				
				if(healingSpell != null)
					healingSpell.Power = float.Parse(unitLevelDef.GetAttributeValue("rangeHeal"), CultureInfo.InvariantCulture);
				
				if(powerAttack != null)
					powerAttack.Power = float.Parse(unitLevelDef.GetAttributeValue("powerAtkDamage"), CultureInfo.InvariantCulture);
			}//if(level != -1) {
		} catch(ArgumentException e) {
			Debug.Log(e.Message + "\nMissing attribute");
		}
		return unit;
	}

	/// <summary>
	/// Copies every attribute into a new dictionary, casting each value to string.
	/// </summary>
	private Dictionary<string, string> getBasicItemDict(Definition def) {
		Dictionary<string, string> basicItem = new Dictionary<string, string> ();
		foreach (string key in def.AttributeMap.Keys) {
			basicItem.Add (key, (string)def.AttributeMap [key]);
		}
		return basicItem;
	}

	public ArrayList GetArmuUnitList() {
		// If Awake has not yet run, definitions are loaded here first; the getters below use the
		// same guard.
		if(!DefinitionsLoaded) {
			LoadDefinitions();
		}
		return armyUnitList;
	}
	
	public ArrayList GetAutoHeroList() {
		if(!DefinitionsLoaded) {
			LoadDefinitions();
		}
		return autoHeroList;
	}
	
	public ArrayList GetSummonableUnitList() {
		if(!DefinitionsLoaded) {
			LoadDefinitions();
		}
		return summonableUnitList;
	}
	
	public ArrayList GetEnemyUnitList() {
		if(!DefinitionsLoaded) {
			LoadDefinitions();
		}
		return enemyUnitList;
	}
	
	public ArrayList GetSummonUnitListByUnlockLevel(int unlockLevel) {
		if(!DefinitionsLoaded) {
			LoadDefinitions();
		}
		// Builds a new two-condition filter on each call. The level is passed as text, e.g. 3
		// becomes "3".
		Dictionary<string, string> searchMap = new Dictionary<string, string>();
		searchMap.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(UnitType), UnitType.SummonUnit) );
		searchMap.Add(KEY_UNLOCK_LEVEL, unlockLevel.ToString() );
		return filterByAttributeMap(searchMap);
	}
}
