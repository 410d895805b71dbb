/*
 * When its state is entered, reports tutorial completion, tells the owner's
 * TutorialObjectCollector to end the tutorial, and loads a scene behind a loading screen. A
 * profile already marked as past the tutorial goes to the main menu; otherwise the flag is set
 * first and the last scene picks the target.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions 
{
	[ActionCategoryAttribute("Game Logic - Tutorial")]
	public class EndTutorial:FsmStateAction
	{	
		public FsmOwnerDefault ownerDefault;
		
		public EndTutorial()
		{
		}
		
		public override void Reset()
		{
		}
		
		public override void OnEnter() 
		{
			Manager.M2Wrapper.CompleteAction("FinishedTutorial");
			
			GameObject go = Fsm.GetOwnerDefaultTarget(ownerDefault);
			TutorialObjectCollector collector = go.GetComponent<TutorialObjectCollector>();
			
			
			collector.tutorialManager.EndTutorial();
			if(Manager.UserProfileManager.isPassedTutorial == true)
			{
				Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MainMenu);
				return;
			}
			
			Manager.UserProfileManager.isPassedTutorial = true;
			Debug.Log("LastScene :" + System.Enum.GetName(typeof(Scene), Manager.SceneManager.LastScene));
			// A first pass started from the main menu returns there; from any other scene it
			// continues to map selection.
			if(Manager.SceneManager.LastScene == Scene.MainMenu)
			{
				Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MainMenu);
			}
			else
			{
				Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
			}
			
		}
		
		public override void OnExit() 
		{
		}
		
		// Code that needs to be called on every frame goes here
		public override void OnFixedUpdate() 
		{	
		}
	}
}
