/*
 * Compares the selected profile's progress with the map achievement definitions that have both a
 * dungeon and a stage attribute, and logs each achievement the player has passed but not yet
 * earned. On the Amazon store the loop goes on through every such definition. On other stores it
 * stops at the first match. The achievement list is written back only when the changed flag is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementManager : MonoBehaviour {
	public AchievementManager()
	{
	}

	public void Start()
	{
	}

	void OnEnable()
	{
		if(Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store), Manager.Store.Amazon))
		{
		}
	}

	void OnDisable()
	{
		if(Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store), Manager.Store.Amazon))
		{
		}
	}

	public void ProcessMapAchievemnt()
	{
		var achList = Manager.UserProfileManager.loadAchievementList();
		int lastDungeon = Manager.UserProfileManager.GetSelectedProfile().GetLastDungeon();
		int lastStage = Manager.UserProfileManager.GetSelectedProfile().GetLastStage(lastDungeon);
		
		List<Definition> list = Manager.AchConfig.CompleteMapList.ToList();
		bool changed = false;
		for(int i=0; i<list.Count; ++i)
		{
			if(list[i].AttributeMap.Contains(AchievementConfiguration.KEY_ACH_DUNGEON) && list[i].AttributeMap.Contains(AchievementConfiguration.KEY_ACH_STAGE))
			{
				if(!achList.Contains(list[i].Key))
				{
					int dungeon = int.Parse((string)list[i].AttributeMap[AchievementConfiguration.KEY_ACH_DUNGEON]);
					int eventStage = int.Parse((string)list[i].AttributeMap[AchievementConfiguration.KEY_ACH_STAGE]);
					// Passed means a later dungeon, or a later stage in the same dungeon. With
					// last dungeon 2 and last stage 3, a definition at dungeon 2 stage 1 passes,
					// but dungeon 2 stage 3 does not.
					if(lastDungeon > dungeon || (lastDungeon == dungeon && lastStage > eventStage))
					{
						Debug.Log("get map achievement " + list[i].Key);
						if(Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store), Manager.Store.Amazon))
						{
							continue;
						}
						break;
					}
				}
			}
		}

		if(changed)
		{
			Manager.UserProfileManager.SaveAchievement(achList);
		}
	}
	
	private void updateAchievementFailedEvent(string param) {
	}
	
	private void updateAchievementSucceededEvent(){
	}
}
