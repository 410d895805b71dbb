/*
 * Builds and shows the end-of-match result popup, then credits and saves the rewards once the
 * popup reports it has finished showing. OnEnter reads the outcome from the LevelManager on the MP
 * generator object. It computes awardCoins and awardGems from the outcome and the game mode: PVE
 * level awards are scaled by replay factors, and other modes get fixed amounts plus bonus points.
 * Titles and counts are packed into a Hashtable for the popup. ResultPopupHandler is passed as the
 * popup callback and relies on the fields OnEnter filled, and a Confirm response moves the FSM on
 * through sendEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ExitGames.Client.Photon.LoadBalancing;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategoryAttribute("Game Logic - Main Game")]
	[TooltipAttribute("End Game Result")]
	public class EndGameResult : FsmStateAction
	{
		/// <summary>
		/// Base coin awards for the non-PVE outcomes. Win and lose add levelManager.PvpAwardPoint,
		/// and draw adds the player's kill-based award from the unit counter.
		/// </summary>
		private const int PVP_WIN_AWARD_POINT = 100;
		private const int PVP_LOSE_AWARD_POINT = 50;
		private const int PVP_DRAW_AWARD_POINT = 25;
		
		[TooltipAttribute("Trigger Spawn Wave Timer")]
		[RequiredFieldAttribute]
		public FsmOwnerDefault spawnTimerObject;
		[RequiredFieldAttribute]
		[TooltipAttribute("Trigger MP Generator")]
		public FsmOwnerDefault mpGeneratorObject;
		[RequiredFieldAttribute]
		[TooltipAttribute("Result Panel")]
		public FsmOwnerDefault resultPanelObject;
		public FsmEvent sendEvent;
		
		private GameTimer 		waveTimer;
		private MPGenerator 	mpGenerator;
		private UnitManager		unitManager;
		private ResultPopup		resultPanel;
		private LevelManager	levelManager;
		private DropItemsManager dropItemsManager;
		/// <summary>
		/// Award totals computed in OnEnter and kept in fields so ResultPopupHandler can credit
		/// them to the profile after the popup finishes showing.
		/// </summary>
		private int awardCoins;
		private int awardGems;
		
		/// <summary>
		/// Only the spawn timer reference is cleared here; the other owner fields and sendEvent
		/// keep their values.
		/// </summary>
		public override void Reset()
		{
			spawnTimerObject = null;	
		}
		public override void OnEnter()
		{
			GameObject spawnTimerObj = base.Fsm.GetOwnerDefaultTarget(spawnTimerObject);
			waveTimer = spawnTimerObj.GetComponent<GameTimer>();
			
			GameObject mpGeneratorObj = base.Fsm.GetOwnerDefaultTarget(mpGeneratorObject);
			levelManager = mpGeneratorObj.GetComponent<LevelManager>();
			unitManager = mpGeneratorObj.GetComponent<UnitManager>();
			dropItemsManager = mpGeneratorObj.GetComponent<DropItemsManager>();
			mpGenerator = mpGeneratorObj.GetComponent<MPGenerator>();
			// Clears the same flag that StartInGame sets to true when the match begins.
			if(mpGenerator != null) 
			{
				mpGenerator.TriggerTimer = false;
			}
			// Every entry in this table becomes an attribute of the popup's definition, and counts
			// are stored as strings.
			Hashtable resultValue = new Hashtable();
			resultValue.Add("BattleResult",levelManager.playerWinLose);
			
			UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();

			if(levelManager.playerWinLose == PlayerWinLose.Win)
			{
				if(userProfile.GameMode == GamePlayMode.PVE) 
				{
					Definition gameConfig = Manager.GameConfig.GetDefinitionByInternalKey("game");
					// Both factors stay 1 on a first clear. On a replay they come from the "game"
					// config and are parsed with the invariant culture, so a "." decimal separator
					// works under any device locale.
					float returnCoinsFactor = 1f;
					float replayGemsFactor = 1f;
					if(Manager.UserProfileManager.GetSelectedProfile().IsReplay())
					{
						returnCoinsFactor = float.Parse((string)gameConfig.AttributeMap["coinsAwardReplayFactor"], CultureInfo.InvariantCulture);
						replayGemsFactor = float.Parse((string)gameConfig.AttributeMap["gemsAwardReplayFactor"], CultureInfo.InvariantCulture);
					}
	
					Definition levelSetting = Manager.LevelConfig.GetLevelSetting(Manager.DungeonConfig.GetStageLevel(userProfile.CurrentDungeon,userProfile.CurrentStage));
					
					if(levelSetting.AttributeMap["award"] != null) 
					{
						// The cast truncates: an award of "15" with a replay factor of 0.5 gives
						// 7.5, so 7 coins.
						awardCoins = (int)(int.Parse((string)levelSetting.AttributeMap["award"]) * returnCoinsFactor);
						resultValue.Add("AwardCoinNum",awardCoins.ToString());
					}
					resultValue.Add("PickedCoinNum",dropItemsManager.CollectedCoins.ToString());
					if(levelSetting.AttributeMap["awardGems"] != null) 
					{
						awardGems = (int)(int.Parse((string)levelSetting.AttributeMap["awardGems"])* replayGemsFactor);
						resultValue.Add("AwardGemNum",awardGems.ToString());
					}
					resultValue.Add("PickedGemNum",dropItemsManager.CollectedGems.ToString());
			
					resultValue.Add("ResultTitle","txt_Victory");
				}else{
					// The 3-gem bonus needs FirstRandomMatch, which ResultPopupHandler clears
					// after a FakePVP match, so only the first such match gets it.
					if(userProfile.GameMode == GamePlayMode.FakePVP && Manager.UserProfileManager.FirstRandomMatch)
					{
						awardGems = 3;
						resultValue.Add("AwardGemNum",awardGems.ToString());
						
					}
					// For example, a PvpAwardPoint of 30 makes a win worth 130 coins and a loss
					// worth 80.
					awardCoins = PVP_WIN_AWARD_POINT+levelManager.PvpAwardPoint;
					resultValue.Add("AwardCoinNum",awardCoins.ToString());
					resultValue.Add("ResultTitle","txt_YouWin");
				}
				// Icons are added only when something was picked, so the key is absent from the
				// table otherwise.
				if(dropItemsManager.PickedList.Count > 0)
				{
					resultValue.Add("PickedItemIcons",dropItemsManager.GetPickedItemIcons(false));
				}
						
			}else if(levelManager.playerWinLose == PlayerWinLose.Lose)
			{
				if(userProfile.GameMode == GamePlayMode.PVE) 
				{
					resultValue.Add("ResultTitle","txt_Fail");
					resultValue.Add("PickedCoinNum",dropItemsManager.CollectedCoins.ToString());
				}else{
					resultValue.Add("ResultTitle","txt_YouLose");
					if(userProfile.GameMode == GamePlayMode.FakePVP && Manager.UserProfileManager.FirstRandomMatch)
					{
						awardGems = 3;
						resultValue.Add("AwardGemNum",awardGems.ToString());
						
					}
					awardCoins = PVP_LOSE_AWARD_POINT+levelManager.PvpAwardPoint;
					resultValue.Add("AwardCoinNum",awardCoins.ToString());
				}
			}else{
				// Reached for any result other than Win or Lose. The draw award ignores
				// PvpAwardPoint and adds the unit counter's PVP award for the player instead.
				if(userProfile.GameMode == GamePlayMode.FakePVP && Manager.UserProfileManager.FirstRandomMatch)
				{
					awardGems = 3;
					resultValue.Add("AwardGemNum",awardGems.ToString());
					
				}
				resultValue.Add("ResultTitle","txt_Draw");
				//Calculate kill counter and provide award point
				awardCoins = PVP_DRAW_AWARD_POINT + unitManager.UnitCounter.CalculatePVPAward(UnitOwner.Player);
				resultValue.Add("AwardCoinNum",awardCoins.ToString());
			}
			
			// The popup type's integer value, written as a string, is the definition's key.
			Definition result = new Definition(((int)PopupType.Result).ToString());
			result.AttributeMap = resultValue;
				
			Manager.PopupManager.ShowPopup(ResultPopupHandler,result);
			
		}
		
		/// <summary>
		/// Confirm only fires sendEvent. FinishShow does all the crediting and saving and ends with
		/// SaveUserProfile, so the changes are written in one save.
		/// </summary>
		private void ResultPopupHandler(PopupResponse response)
		{
			switch(response)
			{
			case PopupResponse.Confirm:
				Fsm.Event(sendEvent);
				break;
			case PopupResponse.FinishShow:
				Debug.Log("StartSave");
				if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE) 
				{
					// A draw skips the analytics event. Stage numbers are zero-padded, so dungeon
					// 3 stage 12 is logged as "03-12".
					if(levelManager.playerWinLose != PlayerWinLose.Draw)
					{
						UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();
						int dungeonNumber = userProfile.CurrentDungeon;
						int stageNumber = userProfile.CurrentStage;
						Dictionary<string,object> paramDict = new Dictionary<string,object>();
						paramDict.Add("Hero",Manager.UserProfileManager.GetSelectedHero());
						Debug.Log("****** "+dungeonNumber+" "+stageNumber+" === "+levelManager.PlayerWinLose.ToString());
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
						Muneris.LogEvent("* [PVE] End of stage "+dungeonNumber.ToString("00")+"-"+stageNumber.ToString("00"),paramDict);

					}
					// Only a PVE win advances the profile and credits coins, gems and picked
					// items. Picked coins are saved on every PVE result.
					if(levelManager.playerWinLose == PlayerWinLose.Win)
					{
						Manager.UserProfileManager.GetSelectedProfile().Advance();
						Manager.UserProfileManager.GetSelectedProfile().Coins += awardCoins;
						Manager.UserProfileManager.GetSelectedProfile().Gems += awardGems;
						dropItemsManager.SavePickedItem();
					}
					dropItemsManager.SavePickedCoins();
				}else{
					// Outside PVE the coin award is credited whether the match was won, lost or
					// drawn.
					if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
					{
						Manager.UserProfileManager.FirstRandomMatch = false;
					}
					Manager.UserProfileManager.GetSelectedProfile().Coins += awardCoins;
					Manager.UserProfileManager.GetSelectedProfile().Gems += awardGems;
				}
				Manager.UserProfileManager.GetSelectedProfile().SaveUserProfile();
				break;
			}
		}
		
		public override void OnExit()
		{
		}
	}
}
