/*
 * Moves forward from the current scene, choosing the target from the scene, the tutorial flag, the
 * selected hero or the stage reached; scenes not handled here ignore the click.
 */
using UnityEngine;

public class ContinueButton : MonoBehaviour
{
    public virtual void OnClick()
    {
        if (Manager.SceneManager.CurrentScene == Scene.UserProfile)
        { 
            if(Manager.UserProfileManager.isPassedTutorial){
            	Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
			}
			else{
            	// Before the tutorial is passed, each hero name opens its own intro scene; a name
            	// other than Hero1, Hero2 or Hero3 loads nothing.
            	string selectedHero = Manager.UserProfileManager.GetSelectedHero();
            	if (selectedHero == "Hero1")
            		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.OP_Slayer);
            	else if (selectedHero == "Hero2")
            		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.OP_Gunner);
            	else if (selectedHero == "Hero3")
            		Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.OP_Mage);
            }
        }
        else if (Manager.SceneManager.CurrentScene == Scene.MapSelection)
        {
            UserProfile user = Manager.UserProfileManager.GetSelectedProfile();
            int currentLevel = Manager.DungeonConfig.GetStageLevel(user.CurrentDungeon, user.CurrentStage);
            int totalLevel = Manager.LevelConfig.GetTotalLevel();
            Debug.Log ("currentLevel - " + currentLevel + " ; totalLevel - " + totalLevel);
            // Only a stage level within the configured total opens the upgrade menu, in PVE mode;
            // past the last level the click does nothing.
            if(currentLevel <= totalLevel){
            	Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVE;
            	Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
			}
        }
        else if (Manager.SceneManager.CurrentScene == Scene.UpgradeMenu)
        {
			// Continuing from the upgrade menu always goes to the selection menu, whatever the
			// game mode, with the PVP profile reloaded first.
			Manager.UserProfileManager.ReloadPVPProfile();
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.SelectionMenu); 
        }
		else if (Manager.SceneManager.CurrentScene == Scene.Ending)
		{
			Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
		}
    }
}
