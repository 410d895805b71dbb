/*
 * Loads achievement definitions from the assigned XML asset when the component wakes, and keeps
 * those whose type attribute is "map" in CompleteMapList. The base parser must run before the
 * filter is applied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementConfiguration : Configuration {
	private const string KEY_ACH_TYPE = "type";
	private const string KEY_ACH_TYPE_MAP = "map";
	public const string KEY_ACH_DUNGEON = "dungeon";
	public const string KEY_ACH_STAGE = "stage";

	public TextAsset achDefinitionXmlName;
	
	private ArrayList completeMapList;
	public ArrayList CompleteMapList {
		get {
			return completeMapList;
		}
	}

	private void Awake() {
		configType = ConfigType.Achievement;
		
		LoadDefinitions();
	}
	
	public void LoadDefinitions() {
		this.DefinitionXMLName = achDefinitionXmlName;
		base.ParseDefinitions();

		Dictionary<string, string> searchMap = new Dictionary<string, string>();
		searchMap.Add(KEY_ACH_TYPE, KEY_ACH_TYPE_MAP);
		// The search map pairs an attribute name with its required value. completeMapList stays
		// null until this runs, so CompleteMapList read before Awake returns null.
		completeMapList = filterByAttributeMap(searchMap);

		DefinitionsLoaded = true;
	}
}
