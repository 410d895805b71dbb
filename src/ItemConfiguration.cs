/*
 * Loads the item definitions from the assigned XML asset as soon as the component wakes, and again
 * whenever the base class asks for them on demand. Each query builds a fresh map from attribute
 * name to required text and hands it to filterByAttributeMap. Before-game items match on itemType
 * alone, in-game items on itemType and mode, and unlock lists on the unlock level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// "itemType" names an ItemType. In-game items carry "mode": PVE, PVP or Shared (both).
/// </summary>
public class ItemConfiguration : Configuration {
	private const string KEY_ITEM_TYPE = "itemType";
	private const string KEY_MODE = "mode";
	private const string KEY_UNLOCK_LEVEL = "unlockLevel";

	public TextAsset itemDefinitionXmlName;

	private void Awake() {
		configType = ConfigType.Item;

		LoadDefinitions();
	}

	public void LoadDefinitions() {
		this.DefinitionXMLName = itemDefinitionXmlName;
		base.ParseDefinitions();
		// DefinitionsLoaded turns true only after ParseDefinitions has returned.
		DefinitionsLoaded = true;
	}

	protected override void LoadDefinitionsOnDemand() {
		LoadDefinitions();
	}

	public ArrayList BeforeItemList {
		get {
			Dictionary<string, string> searchMap = new Dictionary<string, string>();
			// Enum.GetName gives "BeforeGame", so the search is {itemType: "BeforeGame"}.
			searchMap.Add(KEY_ITEM_TYPE, Enum.GetName(typeof(ItemType), ItemType.BeforeGame));
			return filterByAttributeMap(searchMap);
		}
	}

	public ArrayList GetPVEInGameItemList() {
		return GetInGameItemList("PVE");
	}

	public ArrayList GetPVPInGameItemList() {
		return GetInGameItemList("PVP");
	}

	public ArrayList GetSharedInGameItemList() {
		return GetInGameItemList("Shared");
	}

	/// <summary>
	/// Matches unlockLevel as its decimal string.
	/// </summary>
	public ArrayList GetItemListByUnlockLevel(int unlockLevel) {
		Dictionary<string, string> searchMap = new Dictionary<string, string>();
		searchMap.Add(KEY_UNLOCK_LEVEL, unlockLevel.ToString());
		return filterByAttributeMap(searchMap);
	}

	private ArrayList GetInGameItemList(string mode) {
		Dictionary<string, string> searchMap = new Dictionary<string, string>();
		searchMap.Add(KEY_ITEM_TYPE, Enum.GetName(typeof(ItemType), ItemType.InGame));
		// For the PVP list, the map is {itemType: "InGame", mode: "PVP"}.
		searchMap.Add(KEY_MODE, mode);
		return filterByAttributeMap(searchMap);
	}
}
