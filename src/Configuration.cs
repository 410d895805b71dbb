using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A subclass sets DefinitionXMLName to its TextAsset and calls ParseDefinitions, as
/// ArmyUnitConfiguration does, then marks DefinitionsLoaded.
/// </summary>
public class Configuration : MonoBehaviour {
	protected ConfigType configType;

	private TextAsset definitionXMLName;
	private DefinitionParser defParser = new DefinitionParser();
	private bool definitionsLoaded;

	protected TextAsset DefinitionXMLName {
		get { return definitionXMLName; }
		set { definitionXMLName = value; }
	}

	public DefinitionParser DefParser {
		get { return defParser; }
	}

	protected bool DefinitionsLoaded {
		get { return definitionsLoaded; }
		set { definitionsLoaded = value; }
	}

	protected void ParseDefinitions() {
		defParser.Parse(definitionXMLName.text);
	}

	/// <summary>
	/// Called when a caller comes before Awake; a subclass that can load itself overrides it.
	/// </summary>
	protected virtual void LoadDefinitionsOnDemand() {
	}

	/// <summary>
	/// The definitions whose attributes equal every pair of the map, in file order; an empty map
	/// gives all of them.
	/// </summary>
	protected ArrayList filterByAttributeMap(Dictionary<string, string> searchMap) {
		if(!DefinitionsLoaded) {
			LoadDefinitionsOnDemand();
		}
		ArrayList result = new ArrayList();
		foreach(Definition def in defParser.Definitions) {
			bool match = true;
			foreach(KeyValuePair<string, string> pair in searchMap) {
				if(def.GetAttributeValue(pair.Key) != pair.Value) {
					match = false;
					break;
				}
			}
			if(match) {
				result.Add(def);
			}
		}
		return result;
	}

	/// <summary>
	/// The shared definition of that key, or null when the key is unknown.
	/// </summary>
	public Definition GetDefinitionByInternalKey(string key) {
		if(!DefinitionsLoaded) {
			LoadDefinitionsOnDemand();
		}
		foreach(Definition def in defParser.Definitions) {
			if(def.Key == key) {
				return def;
			}
		}
		return null;
	}

	/// <summary>
	/// LevelArray[level - 1]. A level below 1 (-1: not owned) gives a placeholder whose LevelNum is
	/// that level, also for keys without levels.
	/// </summary>
	public ObjectLevelDefinition GetSpecificLevel(string key, int level) {
		if(level < 1) {
			return new ObjectLevelDefinition(level.ToString());
		}
		return (ObjectLevelDefinition)GetDefinitionByInternalKey(key).LevelArray[level - 1];
	}
}
