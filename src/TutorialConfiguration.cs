using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A step's "tutorialType" is the TutorialType number as text and its "Section" the group of
/// steps one tutorial popup shows.
/// </summary>
public class TutorialConfiguration : Configuration {
	private const string KEY_TUTORIAL_TYPE = "tutorialType";
	private const string KEY_SECTION = "Section";

	public TextAsset tutorialDefinitionXmlName;

	private void Awake() {
		configType = ConfigType.Tutorial;

		LoadDefinitions();
	}

	public void LoadDefinitions() {
		this.DefinitionXMLName = tutorialDefinitionXmlName;
		base.ParseDefinitions();
		DefinitionsLoaded = true;
	}

	protected override void LoadDefinitionsOnDemand() {
		LoadDefinitions();
	}

	/// <summary>
	/// The steps of that type and section, in order.
	/// </summary>
	public ArrayList GetTutorialListBySection(TutorialType type, string section) {
		Dictionary<string, string> searchMap = new Dictionary<string, string>();
		searchMap.Add(KEY_TUTORIAL_TYPE, ((int)type).ToString());
		searchMap.Add(KEY_SECTION, section);
		return filterByAttributeMap(searchMap);
	}
}
