using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// PortalA is the player's base (BaseDef) and PortalB the enemy base, whose level is the dungeon
/// number. EnvUnitList holds the units of unitType EnvUnit, placed at spawnPosX, spawnPosY.
/// </summary>
public class EnvUnitConfiguration : Configuration, IConfiguration {
	private const string KEY_UNIT_TYPE = "unitType";
	private const string KEY_UNLOCK_LEVEL = "unlockLevel";
	private const string KEY_MAX_LIFE = "maxLife";
	private const string KEY_RANGE_ATTACK_DAMAGE = "rangeAtkDamage";

	public TextAsset envUnitDefinitionXmlName;

	private void Awake() {
		configType = ConfigType.EnvUnit;

		LoadDefinitions();
	}

	public void LoadDefinitions() {
		this.DefinitionXMLName = envUnitDefinitionXmlName;
		base.ParseDefinitions();
		DefinitionsLoaded = true;
	}

	protected override void LoadDefinitionsOnDemand() {
		LoadDefinitions();
	}

	public Definition BaseDef {
		get { return GetDefinitionByInternalKey(UnitManager.KEY_PORTALA); }
	}

	public ArrayList EnvUnitList {
		get {
			Dictionary<string, string> searchMap = new Dictionary<string, string>();
			searchMap.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(UnitType), UnitType.EnvUnit));
			return filterByAttributeMap(searchMap);
		}
	}

	/// <summary>
	/// Matches unlockLevel as its decimal string.
	/// </summary>
	public ArrayList GetEnvUnitListByUnlockLevel(int unlockLevel) {
		Dictionary<string, string> searchMap = new Dictionary<string, string>();
		searchMap.Add(KEY_UNIT_TYPE, Enum.GetName(typeof(UnitType), UnitType.EnvUnit));
		searchMap.Add(KEY_UNLOCK_LEVEL, unlockLevel.ToString());
		return filterByAttributeMap(searchMap);
	}

	public Character SetupConfig(Definition unitDef, Character paramChar) {
		return SetupConfig(unitDef, paramChar, -1);
	}

	/// <summary>
	/// Life, and the ranged attack's damage when the unit has one, from the base attributes or,
	/// for a level other than -1, from LevelArray[level - 1].
	/// </summary>
	public Character SetupConfig(Definition unitDef, Character paramChar, int level) {
		Definition values = unitDef;
		if(level != -1) {
			values = GetSpecificLevel(unitDef.Key, level);
		}
		paramChar.MaxHp = float.Parse(values.GetAttributeValue(KEY_MAX_LIFE), CultureInfo.InvariantCulture);
		paramChar.Hp = paramChar.MaxHp;

		RangedAttack rangedAttack = paramChar.GetComponent<RangedAttack>();
		if(rangedAttack != null) {
			rangedAttack.Power = float.Parse(values.GetAttributeValue(KEY_RANGE_ATTACK_DAMAGE), CultureInfo.InvariantCulture);
		}
		return paramChar;
	}
}
