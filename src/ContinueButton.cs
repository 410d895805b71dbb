using UnityEngine;

public class ContinueButton : MonoBehaviour
{
    public virtual void OnClick()
    {
        if (Manager.SceneManager.CurrentScene == Scene.UserProfile)
        { 
            // Players who have not finished the tutorial go to their hero's opening scene; other
            // hero keys stay put.
            if(Manager.UserProfileManager.isPassedTutorial){
            	Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
			}
			else{{
            	string sl = Manager.UserProfileManager.GetSelectedHero();
            	if (sl == "Hero1")
            		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.OP_Slayer);
            	else if (sl == "Hero2")
            		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.OP_Gunner);
            	else if (sl == "Hero3")
            		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.OP_Mage);
            }}
        }
        else if (Manager.SceneManager.CurrentScene == Scene.MapSelection)
        {
            UserProfile user = Manager.UserProfileManager.GetSelectedProfile();
            int currentScene = Manager.DungeonConfig.GetStageLevel(user.CurrentDungeon, user.CurrentStage);
            int totalScene = Manager.LevelConfig.GetTotalLevel();
            Debug.Log ("currentLevel - " + currentScene + " ; totalLevel - " + totalScene);
            // Play goes on only while the chosen stage is within the total level count, and sets
            // PVE mode first.
            if(currentScene <= totalScene){
            	Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
            	Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
			}
        }
        else if (Manager.SceneManager.CurrentScene == Scene.UpgradeMenu)
        {
			// The PVP profile is reloaded before hero selection.
			Manager.UserProfileManager.ReloadPVPProfile();
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu); 
        }
		else if (Manager.SceneManager.CurrentScene == Scene.Ending)
		{
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
		}
    }
}
