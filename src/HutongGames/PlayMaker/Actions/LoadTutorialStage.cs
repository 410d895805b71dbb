/*
 * Waits until the game core object's UnitManager reports a summoned hero and its EnvManager
 * reports loading finished, then sends the configured event and finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions 
{
	[ActionCategoryAttribute("Tutorial")]
	[Tooltip("Load stage element")]
	public class LoadTutorialStage:FsmStateAction
	{	
		[RequiredField]
		public FsmOwnerDefault gameCoreObject;
		[Tooltip("Event to send.")]
		public FsmEvent sendEvent;
		
		private UnitManager unitManager;
		private EnvManager envManager;

		public LoadTutorialStage()
		{
		}
		
		public override void Reset()
		{
			gameCoreObject = null;
			sendEvent = null;
		}
		
		public override void OnEnter() 
		{			
			GameObject go = Fsm.GetOwnerDefaultTarget(gameCoreObject);
			unitManager = go.GetComponent<UnitManager>();
			envManager = go.GetComponent<EnvManager>();
			
			// Entering while the active state is named GameEnd loads map selection directly,
			// without a loading screen.
			if(Fsm.ActiveState.Name == "GameEnd")
			{
				Manager.SceneManager.LoadScene( Scene.MapSelection);
			}
		}
		
		// Code that needs to be called on every frame goes here
		public override void OnFixedUpdate() 
		{	
			//if all element are generated, move next step
			if(unitManager != null && unitManager.IsSummonedHero && envManager.IsFinishLoad)
			{
				// Finish stops further fixed-step polling once the event has been sent.
				Fsm.Event(sendEvent);
				Finish();
			}
		}
	}

}
