/*
 * Fills the parent UI table with one creature upgrade entry per army unit recorded in the selected
 * profile's level map. Each entry's button is set up with its definition and stored level, and the
 * table is laid out once at the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeCreature : MonoBehaviour {
	public GameObject upgradeCreatureItem;
	
	// Use this for initialization
	public void Start () {
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		UserProfileManager userMgr = Manager.UserProfileManager;
		
		GameObject item;
		Definition def;
		UpgradeButton btn;
		
		// The loop runs over a copy of the profile's map, so changes to that map during button
		// setup cannot break the enumeration.
		Dictionary<string, ObjectLevelDefinition> levelDicArmyUnit = new Dictionary<string, ObjectLevelDefinition>(userMgr.GetSelectedProfile().AllArmyLevel);
		foreach(KeyValuePair<string, ObjectLevelDefinition> tuple in levelDicArmyUnit) {
			Configuration config = Manager.ArmyUnitConfig;
			// Keys that ArmyUnitConfig does not report as units get no entry.
			if(!Manager.ArmyUnitConfig.IsUnitKey(tuple.Key)) {
				config = Manager.EnvUnitConfig;
				continue;
			}
	
			def = config.GetDefinitionByInternalKey(tuple.Key);
			item = (GameObject)Instantiate(upgradeCreatureItem);
			item.transform.parent = transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			
			btn = item.GetComponentInChildren<UpgradeCreatureButton>();
			btn.SetupButton(panel, PurchaseType.Unit, config, def, int.Parse(tuple.Value.LevelNum));
		}
		gameObject.GetComponent<UITable>().Reposition();
	}
}
