using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Each level object holds a "setting" object (background, music, awards and drop caps), a
/// "limitedItem" and a "displayEnemy" object, and "wave1", "wave2"... objects whose "armies"
/// attribute lists unit keys of ArmyUnitConfig.
/// </summary>
public class LevelConfiguration : Configuration {
	private const string KEY_SETTING = "setting";
	private const string KEY_LIMITED_ITEM = "limitedItem";
	private const string KEY_DISPLAY_ENEMY = "displayEnemy";
	private const string KEY_WAVE = "wave";
	private const string KEY_WAVE_INTERVAL = "waveInterval";
	private const string KEY_CRITICAL_WAVE = "criticalWave";
	private const string KEY_ARMIES = "armies";

	public TextAsset levelDefinitionXmlName;

	private void Awake() {
		configType = ConfigType.Level;

		LoadDefinitions();
	}

	public void LoadDefinitions() {
		this.DefinitionXMLName = levelDefinitionXmlName;
		base.ParseDefinitions();
		DefinitionsLoaded = true;
	}

	protected override void LoadDefinitionsOnDemand() {
		LoadDefinitions();
	}

	public int GetTotalLevel() {
		if(!DefinitionsLoaded) {
			LoadDefinitions();
		}
		return DefParser.GetTotalChildren();
	}

	/// <summary>
	/// The level's "setting" object: stageBackground, stageBGM, award, awardGems and the drop caps.
	/// </summary>
	public Definition GetLevelSetting(int level) {
		return (Definition)GetDefinitionByInternalKey(level.ToString()).ChildObjectMap[KEY_SETTING];
	}

	/// <summary>
	/// A new LevelDefinition on each call, with its iterators at the start. Its armies are the
	/// shared unit Definitions, so the same unit is the same object in every wave.
	/// </summary>
	public LevelDefinition GetLevel(int level) {
		Definition def = GetDefinitionByInternalKey(level.ToString());
		LevelDefinition levelDef = new LevelDefinition(ToDictionary(def, KEY_SETTING), ToDictionary(def, KEY_LIMITED_ITEM), ToDictionary(def, KEY_DISPLAY_ENEMY));

		for(int i = 1; def.ChildObjectMap.ContainsKey(KEY_WAVE + i); i++) {
			Definition waveDef = (Definition)def.ChildObjectMap[KEY_WAVE + i];
			WaveDefinition wave = new WaveDefinition(waveDef.GetAttributeValue(KEY_CRITICAL_WAVE) == "1", float.Parse(waveDef.GetAttributeValue(KEY_WAVE_INTERVAL), CultureInfo.InvariantCulture));
			foreach(string unitKey in waveDef.GetAttributeValue(KEY_ARMIES).Split(',')) {
				wave.ArmyList.Add(Manager.ArmyUnitConfig.GetDefinitionByInternalKey(unitKey));
			}
			levelDef.WaveList.Add(wave);
		}
		return levelDef;
	}

	private static Dictionary<string, string> ToDictionary(Definition def, string childName) {
		Dictionary<string, string> result = new Dictionary<string, string>();
		Definition child = (Definition)def.ChildObjectMap[childName];
		foreach(string key in child.AttributeMap.Keys) {
			result.Add(key, child.GetAttributeValue(key));
		}
		return result;
	}
}
