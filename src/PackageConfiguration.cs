using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// "unitType" names the BuyUnit a package gives, "quantity" how much. A gem package's key and
/// IAPkey are its store package key and its "price" is display text; a coin package's "price" is
/// in gems.
/// </summary>
public class PackageConfiguration : Configuration {
	private const string KEY_UNIT_TYPE = "unitType";

	public TextAsset packageDefinitionXmlName;

	private void Awake() {
		configType = ConfigType.Package;

		LoadDefinitions();
	}

	public void LoadDefinitions() {
		this.DefinitionXMLName = packageDefinitionXmlName;
		base.ParseDefinitions();
		DefinitionsLoaded = true;
	}

	protected override void LoadDefinitionsOnDemand() {
		LoadDefinitions();
	}

	public ArrayList GetGemPackageList() {
		return GetPackageList(BuyUnit.Gems);
	}

	public ArrayList GetCoinPackageList() {
		return GetPackageList(BuyUnit.Coins);
	}

	private ArrayList GetPackageList(BuyUnit unit) {
		Dictionary<string, string> searchMap = new Dictionary<string, string>();
		searchMap.Add(KEY_UNIT_TYPE, unit.ToString());
		return filterByAttributeMap(searchMap);
	}
}
