using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// "owner" is the hero key of a skill and "Default" = "1" marks a skill the hero starts with.
/// A skill's total damage is the sum over KEY_ATTACK_DAMAGE of the level's damage times the
/// skill's hit count at the same index.
/// </summary>
public class SpecialAttackConfiguration : Configuration, IConfiguration {
	private const string KEY_OWNER = "owner";
	private const string KEY_UNLOCK_LEVEL = "unlockLevel";

	public readonly string[] KEY_ATTACK_DAMAGE = { "damage" };
	public readonly string[] KEY_ATTACK_HIT_COUNT = { "hitCount" };

	public TextAsset spDefinitionXmlName;

	private void Awake() {
		configType = ConfigType.SpecialAttack;

		LoadDefinitions();
	}

	public void LoadDefinitions() {
		this.DefinitionXMLName = spDefinitionXmlName;
		base.ParseDefinitions();
		DefinitionsLoaded = true;
	}

	protected override void LoadDefinitionsOnDemand() {
		LoadDefinitions();
	}

	/// <summary>
	/// Every skill of the hero, in file order.
	/// </summary>
	public List<Definition> GetHeroSPList(string heroKey) {
		Dictionary<string, string> searchMap = new Dictionary<string, string>();
		searchMap.Add(KEY_OWNER, heroKey);
		List<Definition> result = new List<Definition>();
		foreach(Definition def in filterByAttributeMap(searchMap)) {
			result.Add(def);
		}
		return result;
	}

	public ArrayList GetSpUnitListByUnlockLevel(string owner, int unlockLevel) {
		Dictionary<string, string> searchMap = new Dictionary<string, string>();
		searchMap.Add(KEY_OWNER, owner);
		searchMap.Add(KEY_UNLOCK_LEVEL, unlockLevel.ToString());
		return filterByAttributeMap(searchMap);
	}

	/// <summary>
	/// Gives one action of a skill's prefab the damage of the skill at spLevel.
	/// </summary>
	public Action SetupConfig(Definition spDef, Action action, int spLevel) {
		ObjectLevelDefinition levelDef = GetSpecificLevel(spDef.Key, spLevel);
		action.Power = float.Parse(levelDef.GetAttributeValue(KEY_ATTACK_DAMAGE[0]), CultureInfo.InvariantCulture);
		return action;
	}

	/// <summary>
	/// Equips the hero with the skills of spKeys in slot order, so that a skill index is an
	/// index of SpDef.
	/// </summary>
	public Hero SetupConfig(Definition heroDef, Hero hero, List<string> spKeys) {
		List<Definition> spDef = new List<Definition>();
		foreach(string key in spKeys) {
			spDef.Add(GetDefinitionByInternalKey(key));
		}
		hero.SpDef = spDef;
		return hero;
	}

	public Character SetupConfig(Definition unitDef, Character paramChar) {
		return SetupConfig(unitDef, paramChar, -1);
	}

	/// <summary>
	/// A skill sets no unit values: UnitManager equips a hero through SetupConfig(heroDef, hero, spKeys).
	/// </summary>
	public Character SetupConfig(Definition unitDef, Character paramChar, int level) {
		return paramChar;
	}
}
