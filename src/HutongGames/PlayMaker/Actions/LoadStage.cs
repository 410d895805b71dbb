/*
 * Moves a match either into play or out of the main game scene. OnEnter fetches the unit,
 * environment and level managers from one object. In the "GameEnd" state it picks the next scene:
 * the tutorial's origin, the ending, map selection, or, for non-PVE matches, the lobby after
 * trimming the PVP slot item list and reloading the PVP profile. In any other state, OnUpdate
 * polls each frame until loading is complete and then sends sendEvent.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[TooltipAttribute("Load stage element")]
	[ActionCategoryAttribute("Game Logic - Main Game")]
	public class LoadStage : FsmStateAction 
	{
		[RequiredFieldAttribute]
		public FsmOwnerDefault gameCoreObject;
		[TooltipAttribute("Event to send.")]
		public FsmEvent sendEvent;
		public bool tutorialMode = false;
		
		
		private UnitManager		unitManager;
		private EnvManager		envManager;
		private LevelManager	levelManager;
		public LoadStage()
		{
		}
		
		public override void Reset()
		{
			gameCoreObject = null;
			sendEvent = null;
			
		}
		public override void OnEnter()
		{
			GameObject gameController = Fsm.GetOwnerDefaultTarget(gameCoreObject);
			unitManager = gameController.GetComponent<UnitManager>();
			envManager = gameController.GetComponent<EnvManager>();
			levelManager = gameController.GetComponent<LevelManager>();
			// Scene choice runs only when this action is entered in the state named "GameEnd"; in
			// other states OnUpdate does the waiting instead.
			if(Fsm.ActiveState.Name == "GameEnd") 
			{
				UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
				if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE) 
				{
					Definition levelSetting = Manager.LevelConfig.GetLevelSetting(Manager.DungeonConfig.GetStageLevel(userProfile.CurrentDungeon,userProfile.CurrentStage));
					// Tutorial runs go back to where they came from: the main menu if that was the
					// last scene, map selection otherwise.
					if(tutorialMode)
					{
						if(Manager.SceneManager.LastScene == Scene.MainMenu)
						{
							Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MainMenu);
						}
						else
						{
							Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
						}
					}
					else
					{
						Debug.Log("GameEnded CurrentStage"+userProfile.CurrentStage+" "+userProfile.CurrentDungeon);
						// The ending scene needs both an ended game in the profile and a win in
						// this match.
						if(userProfile.IsGameEnded && levelManager.PlayerWinLose == PlayerWinLose.Win)
						{
							Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Ending);
						}
						else
						{
							Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.MapSelection);
						}
					}
					// Builds the same analytics parameters as EndGameResult, keyed by army and SP
					// slot index.
					if(levelManager.PlayerWinLose != PlayerWinLose.Draw)
					{
						int dungeonNumber = userProfile.CurrentDungeon;
						int stageNumber = userProfile.CurrentStage;
						Dictionary<string,object> paramDict = new Dictionary<string,object>();
						
						paramDict.Add("Hero",Manager.UserProfileManager.GetSelectedHero());
						
						paramDict.Add("WinLose",levelManager.PlayerWinLose.ToString());
						
						for(int armyIdx =0;armyIdx < userProfile.SelectedSummonArmy.Count;armyIdx++)
						{
							paramDict.Add("equipedArmy"+armyIdx,userProfile.SelectedSummonArmy[armyIdx]);
						}
						
						
						for(int spIdx =0; spIdx <userProfile.SelectedSP.Count;spIdx++)
						{
							paramDict.Add("equipedSP"+spIdx,userProfile.SelectedSP[spIdx]);
						}
						
						if(userProfile.ActivatedItem.Count > 0)
						{
							paramDict.Add("usedItem",userProfile.ActivatedItem[0]);
						}
					}
				
				}else{
					
					GameTimer gameTimer = GameObject.Find("Timer").GetComponent<GameTimer>();
					List<string> paramList  = new List<string>();
					paramList.Add("Hero");
					paramList.Add(Manager.UserProfileManager.GetSelectedHero());
					paramList.Add("WinLose");
					paramList.Add(levelManager.PlayerWinLose.ToString());
					paramList.Add("Remain Time");
					// Remaining time is the limit minus the elapsed seconds, formatted as minutes
					// and seconds.
					paramList.Add(FormatTime(gameTimer.TimeLimit - gameTimer.GetTimeBaseOnSecond()));
					for(int armyIdx =0;armyIdx < userProfile.SelectedSummonArmy.Count;armyIdx++)
					{
						paramList.Add("equipedArmy"+armyIdx);
						paramList.Add(userProfile.SelectedSummonArmy[armyIdx]);
					}
					for(int spIdx =0; spIdx <userProfile.SelectedSP.Count;spIdx++)
					{
						paramList.Add("equipedSP"+spIdx);
						paramList.Add(userProfile.SelectedSP[spIdx]);
					}
					Muneris.LogEventParams("[PVP] End of PVP",paramList.ToArray());
					Dictionary<string,int> tmpItemQty = new Dictionary<string,int>(Manager.UserProfileManager.GetSelectedProfile().InGameItemQty);
					List<string> keyList = userProfile.SlotItemKey[1];
					List<string> filterList = new List<string>();
					// Entries 0 to 3 are always kept, and later ones stay only while stock
					// remains. So [a,b,c,d,e,f] with e at 0 and f at 2 becomes [a,b,c,d,f].
					for(int i = 0;i<keyList.Count;i++)
					{
						if(i>3)
						{
							if(tmpItemQty.ContainsKey(keyList[i]) && tmpItemQty[keyList[i]] > 0)
							{
								filterList.Add(keyList[i]);
							}
						}else{
							filterList.Add(keyList[i]);
						}
					}
					userProfile.SlotItemKey[1] = filterList;
					Manager.UserProfileManager.ReloadPVPProfile();
					// The mode is set to PVP after the reload and before the lobby is loaded.
					Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.PVP;
					Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.Lobby);
				}
			}
			
			// Checked on every entry, whatever the state. In FakePVP the summoned enemy hero's FSM
			// is switched off, if that hero exists.
			if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
			{
				if(unitManager.SummonedEnemyHero != null)
				{
					unitManager.SummonedEnemyHero.Fsm.enabled = false;
				}
			}
		}

		/// <summary>
		/// Truncates to whole seconds: 125.7 gives 2 minutes and 5 seconds, shown as "2:05".
		/// </summary>
		string FormatTime(float second)
		{
			 int minute = ((int)second)/60;
			 int sec = (int)second - 60*minute;
			return minute.ToString("0")+":"+sec.ToString("00");
		}
		
		public override void OnUpdate()
		{
			// Fires sendEvent once the hero is summoned, the environment has loaded and no start
			// is pending, then finishes so the event is not fired again.
			if(Fsm.ActiveState != null && Fsm.ActiveState.Name != "GameEnd")
			{
				if(unitManager != null && unitManager.IsSummonedHero && envManager.IsFinishLoad && !levelManager.PendingStartGame)
				{
					
					Debug.Log("loadstage send event "+sendEvent.Name);
					Fsm.Event(sendEvent);
					Finish();
				}
			}
		}
		
	}
}
