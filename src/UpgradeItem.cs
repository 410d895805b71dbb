/*
 * Fills the item upgrade list when it starts. It picks the item definitions for the selected
 * profile's game mode and creates one row for each item the profile holds a count for. It then
 * sets up each row's button with that count and lays the rows out.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UpgradeItem : MonoBehaviour
{
	public GameObject upgradeItem;
	public void Start()
	{		  
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		UserProfileManager userProfileMgr = Manager.UserProfileManager;
		UserProfile userProfile = userProfileMgr.GetSelectedProfile();
		// This is a copy, so adding the PVP before-game counts below leaves the profile's own
		// dictionary unchanged.
		Dictionary<string,int> invItem = new Dictionary<string, int>(userProfile.InGameItemQty);
		List<Definition> lstItem;
		if(userProfile.GameMode==GamePlayMode.PVE)
		{
			lstItem = Manager.ItemConfig.GetSharedInGameItemList().ToList();
			lstItem.AddRange(Manager.ItemConfig.GetPVEInGameItemList().ToList());
		}
		else
		{
			lstItem = Manager.ItemConfig.GetSharedInGameItemList().ToList();
			lstItem.AddRange(Manager.ItemConfig.GetPVPInGameItemList().ToList());
			for(int i=0;i<Manager.ItemConfig.BeforeItemList.Count;i++)
			{
				Definition def = (Definition)Manager.ItemConfig.BeforeItemList[i];
				// Only before-game items flagged "1" under PVP are added. A key already in the
				// copy makes Add throw, and a key missing from BeforeGameItemQty also throws.
				if((string)def.AttributeMap["PVP"]=="1")
				{
					lstItem.Add(def);
					invItem.Add(def.Key,Manager.UserProfileManager.GetSelectedProfile().BeforeGameItemQty[def.Key]);
				}
			}
		}
		for(int i=0; i<lstItem.Count; i++)
		{
			if(invItem.ContainsKey(lstItem[i].Key))
			{
				Configuration config = Manager.ItemConfig;
				GameObject itemObject = (GameObject)Instantiate(upgradeItem);
				itemObject.transform.parent = transform;
				itemObject.transform.localScale = Vector3.one;
				itemObject.transform.localPosition = Vector3.zero;
				UpgradeButton btn = itemObject.GetComponentInChildren<UpgradeItemButton>();
				btn.SetupButton(panel,PurchaseType.Item,config,lstItem[i],invItem[lstItem[i].Key]);
			}
		}
		gameObject.GetComponent<UITable>().Reposition();
	}
}
