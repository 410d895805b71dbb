using UnityEngine;

/// <summary>
/// A dungeon's "levelConfig" object maps each stage number to its level number in
/// LevelConfiguration, and its "pointPositions" object maps each stage number to the "x,y" of its
/// point on the map.
/// </summary>
public class DungeonConfiguration : Configuration {
	private const string KEY_LEVEL_CONFIG = "levelConfig";
	private const string KEY_POINT_POSITIONS = "pointPositions";

	public TextAsset dungeonDefinitionXmlName;

	private void Awake() {
		configType = ConfigType.Dungeon;

		LoadDefinitions();
	}

	public void LoadDefinitions() {
		this.DefinitionXMLName = dungeonDefinitionXmlName;
		base.ParseDefinitions();
		DefinitionsLoaded = true;
	}

	protected override void LoadDefinitionsOnDemand() {
		LoadDefinitions();
	}

	public int GetTotalDungeons() {
		if(!DefinitionsLoaded) {
			LoadDefinitions();
		}
		return DefParser.GetTotalChildren();
	}

	/// <summary>
	/// The dungeon whose id is dungeonId, or null.
	/// </summary>
	public Definition getDungeonSetting(int dungeonId) {
		if(!DefinitionsLoaded) {
			LoadDefinitions();
		}
		foreach(Definition def in DefParser.Definitions) {
			if(def.Id == dungeonId) {
				return def;
			}
		}
		return null;
	}

	/// <summary>
	/// The level number of a stage, e.g. stage 5 of the second dungeon of 20 stages is level 25.
	/// </summary>
	public int GetStageLevel(int dungeonId, int stage) {
		return int.Parse(GetLevelConfig(dungeonId).GetAttributeValue(stage.ToString()));
	}

	public int GetTotalStages(int dungeonId) {
		return GetLevelConfig(dungeonId).AttributeMap.Count;
	}

	public Definition GetStagePointDefinition(int dungeonId) {
		return (Definition)getDungeonSetting(dungeonId).ChildObjectMap[KEY_POINT_POSITIONS];
	}

	private Definition GetLevelConfig(int dungeonId) {
		return (Definition)getDungeonSetting(dungeonId).ChildObjectMap[KEY_LEVEL_CONFIG];
	}
}
