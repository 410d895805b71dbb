/*
 * Builds the support upgrade list when it starts: one button for the base, one per environment
 * unit and one per support entry in the selected profile. Each button is set up with its current
 * level, and the table then lays them out.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeSupport : MonoBehaviour
{
	public GameObject upgradeCreatureItem;
	public GameObject upgradeSupportItem;
	public UpgradePopup upgradePopUp;
	
	public void Start()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		UserProfileManager userProfileMgr = Manager.UserProfileManager;
		
		//Base
		GameObject item = (GameObject)Instantiate(upgradeCreatureItem);
		item.transform.parent = transform;
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = Vector3.zero;
		UpgradeButton upgCr = item.GetComponentInChildren<UpgradeCreatureButton>();
		Definition def = Manager.EnvUnitConfig.BaseDef;
		ObjectLevelDefinition baseLv = userProfileMgr.GetSelectedProfile().GetCurrectLevel(Manager.EnvUnitConfig,def.Key);
		upgCr.SetupButton(panel,PurchaseType.Base,Manager.EnvUnitConfig,def,int.Parse(baseLv.LevelNum));
		
		//Unit
		Dictionary<string,ObjectLevelDefinition> allArmy = new Dictionary<string, ObjectLevelDefinition>(userProfileMgr.GetSelectedProfile().AllArmyLevel);
		List<Definition> lstUnit = Manager.EnvUnitConfig.EnvUnitList.ToList();
		for(int i=0; i<lstUnit.Count; i++)
		{
			int lv = int.Parse(allArmy[lstUnit[i].Key].LevelNum);
			item = (GameObject)Instantiate(upgradeCreatureItem);
			item.transform.parent = transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			upgCr = item.GetComponentInChildren<UpgradeCreatureButton>();
			upgCr.SetupButton(panel,PurchaseType.Unit,Manager.EnvUnitConfig,lstUnit[i],lv);
		}
		
		//Support
		
		Dictionary<string,ObjectLevelDefinition> allSup = new Dictionary<string, ObjectLevelDefinition>(userProfileMgr.GetSelectedProfile ().AllSupportLevel);
		foreach(KeyValuePair<string,ObjectLevelDefinition> kvPair in allSup)
		{
			Configuration config = Manager.GameConfig;
			def = config.GetDefinitionByInternalKey(kvPair.Key);
			item = (GameObject)Instantiate(upgradeSupportItem);
			item.transform.parent = transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			UpgradeButton updSup = item.GetComponentInChildren<UpgradeSupportButton>();
			updSup.SetupButton(panel,PurchaseType.Support,config,def,int.Parse(kvPair.Value.LevelNum));
		}
		// The table is repositioned once, after every row has been parented to it.
		gameObject.GetComponent<UITable>().Reposition();
	}
}
