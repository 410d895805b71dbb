using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// "game" holds the replay factors and the versus summon cool-down. The supports (type =
/// "support") are SPSlotLimit, summonSlotLimit, autoHeroSlotLimit, whose levels carry their
/// "size", and mpGeneratorLevel, whose levels carry the MP generator's genMPRate, capacity and
/// requireMP (the MP to reach the next level in a match).
/// </summary>
public class GameConfiguration : Configuration {
	private const string KEY_TYPE = "type";
	private const string KEY_TYPE_SUPPORT = "support";

	public TextAsset gameDefinitionXmlName;

	private void Awake() {
		configType = ConfigType.Game;

		LoadDefinitions();
	}

	public void LoadDefinitions() {
		this.DefinitionXMLName = gameDefinitionXmlName;
		base.ParseDefinitions();
		DefinitionsLoaded = true;
	}

	protected override void LoadDefinitionsOnDemand() {
		LoadDefinitions();
	}

	public ArrayList SupportList {
		get {
			Dictionary<string, string> searchMap = new Dictionary<string, string>();
			searchMap.Add(KEY_TYPE, KEY_TYPE_SUPPORT);
			return filterByAttributeMap(searchMap);
		}
	}
}
