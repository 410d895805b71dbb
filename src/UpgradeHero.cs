/*
 * Fills the parent UI table with upgrade entries for the selected profile and then lays the table
 * out. The selected hero comes first, then each auto hero from its auto-hero level map, then each
 * special skill from its SP level map. Auto heroes reuse the hero prefab and button type, with
 * PurchaseType.AutoHero in place of Hero.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeHero : MonoBehaviour {
	public GameObject upgradeItem;
	public GameObject upgardeHeroItem;
	public GameObject upgradeSPItem;
	
	// Use this for initialization
	public void Start() {
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		UserProfileManager userMgr = Manager.UserProfileManager;
		
		// hero
		GameObject item = (GameObject)Instantiate(upgardeHeroItem);
		item.transform.parent = transform;
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = Vector3.zero;
			
		Definition def;
		UpgradeButton btn = item.GetComponentInChildren<UpgradeHeroButton>();
		def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey(userMgr.GetSelectedHero());
		// The hero's level comes from HeroLevel, while the other entries parse LevelNum from the
		// profile's level maps.
		btn.SetupButton(panel, PurchaseType.Hero, Manager.ArmyUnitConfig, def, userMgr.GetSelectedProfile().HeroLevel);
		
		// auto hero upgrade
		int i = 0;
		// Each map is copied before its loop, so changes to the profile's map while buttons are
		// set up cannot break enumeration.
		Dictionary<string, ObjectLevelDefinition> levelDicAutoHero = new Dictionary<string, ObjectLevelDefinition>(userMgr.GetSelectedProfile().AllAutoHeroLevel);
		foreach(KeyValuePair<string, ObjectLevelDefinition> tuple in levelDicAutoHero) {
			Configuration config = Manager.ArmyUnitConfig;
	
			def = config.GetDefinitionByInternalKey(tuple.Key);
			item = (GameObject)Instantiate(upgardeHeroItem);
			item.transform.parent = transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			
			btn = item.GetComponentInChildren<UpgradeHeroButton>();
			btn.SetupButton(panel, PurchaseType.AutoHero, config, def, int.Parse(tuple.Value.LevelNum));
			i++;
		}
		
		// special skill upgrade
		i = 0;
		Dictionary<string, ObjectLevelDefinition> levelDicSP = new Dictionary<string, ObjectLevelDefinition>(userMgr.GetSelectedProfile().SPLevel);
		foreach(KeyValuePair<string, ObjectLevelDefinition> tuple in levelDicSP) {
			Configuration config = Manager.SpConfig;
			
			def = config.GetDefinitionByInternalKey(tuple.Key);
			item = (GameObject)Instantiate(upgradeSPItem);
			item.transform.parent = transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			
			btn = item.GetComponentInChildren<UpgradeSPButton>();
			btn.SetupButton(panel, PurchaseType.SpecialSkill, config, def, int.Parse(tuple.Value.LevelNum));
			i++;
		}
		// Layout runs once, after all entries exist.
		gameObject.GetComponent<UITable>().Reposition();
	}
}
