using UnityEngine;

/// <summary>
/// The daily gifts: one object per day "1" to "7" with its Cookies (coins) and Gems.
/// </summary>
public class GiftConfiguration : Configuration {
	public TextAsset giftDefinitionXmlName;

	private void Awake() {
		configType = ConfigType.Gift;

		LoadDefinitions();
	}

	public void LoadDefinitions() {
		this.DefinitionXMLName = giftDefinitionXmlName;
		base.ParseDefinitions();
		DefinitionsLoaded = true;
	}

	protected override void LoadDefinitionsOnDemand() {
		LoadDefinitions();
	}
}
