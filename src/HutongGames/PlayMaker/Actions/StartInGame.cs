/*
 * Starts a match when the state is entered. The game timer on the spawn timer object is reset and
 * started, and the MP generator's TriggerTimer flag is set; EndGameResult clears the same flag
 * when the match ends. If either component is missing from its object, that step is skipped.
 */
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;

namespace HutongGames.PlayMaker.Actions
{
	[TooltipAttribute("Trigger the setting when game start")]
	[ActionCategoryAttribute("Game Logic - Main Game")]
	public class StartInGame : FsmStateAction
	{
		[RequiredFieldAttribute]
		[TooltipAttribute("Trigger Spawn Wave Timer")]
		public FsmOwnerDefault spawnTimerObject;
		[TooltipAttribute("Trigger MP Generator")]
		[RequiredFieldAttribute]
		public FsmOwnerDefault mpGeneratorObject;
	
		private GameTimer 		gameTimer;
		private MPGenerator 	mpGenerator;
	
		public StartInGame()
		{
		}
	
		public override void Reset()
		{
			spawnTimerObject = null;	
		}
	
		public override void OnEnter()
		{
			Debug.Log("Start ingame");
			GameObject spawnTimerObj = base.Fsm.GetOwnerDefaultTarget(spawnTimerObject);
			gameTimer = spawnTimerObj.GetComponent<GameTimer>();
			
			if(gameTimer != null)
			{
				gameTimer.ResetTimer();
				// A reset timer stands still, so this pause toggle starts it.
				gameTimer.PauseTimer();
			}
			GameObject mpGeneratorObj = base.Fsm.GetOwnerDefaultTarget(mpGeneratorObject);
			mpGenerator = mpGeneratorObj.GetComponent<MPGenerator>();
			
			if(mpGenerator != null) 
			{
				mpGenerator.TriggerTimer = true;
			}
		}
	
		public override void OnExit()
		{
		}
	}
}
