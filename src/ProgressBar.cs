using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	private LevelConfiguration levelConfig;
	[SerializeField]
	private UIFilledSprite waveBar;
	[SerializeField]
	private UISprite wavePoint;
	[SerializeField]
	private UISprite bgWave;
	[SerializeField]
	private UISprite waveBarBase;
	
	//wave enemies count
	private int stageEnemies=0;
	//para use to cacluate number of killed enemy
	private int killedCounter=0;
	//jump length
	private float stepSize;

	// Use this for initialization
	public void Start ()
	{
		levelConfig = Manager.LevelConfig;
		
		// The wave bar is hidden in PVP and FakePVP; stageEnemies then stays 0 and stepSize is
		// never set.
		if(Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP || Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
		{
			gameObject.SetActiveRecursively(false);
			return;
		}
		
		int currentLevel = LevelManager.CurrentLevel;

		//get stage total wave
        LevelDefinition currentLevelSetting = levelConfig.GetLevel(currentLevel);

		// calculate total enemies on stage
		for (int i = 0; i < currentLevelSetting.WaveList.Count; i++) {			
			
			WaveDefinition waveDef = (WaveDefinition) currentLevelSetting.WaveList[i];
			// The stage total counts every army entry across all waves.
			stageEnemies += waveDef.ArmyList.Count;
		}

		// Each kill moves the marker one equal step across the bar width; e.g. 20 enemies and
		// width 400 give a step of 20.
		stepSize = (1.0f / (float)stageEnemies) * waveBar.transform.localScale.x;

	}
	
	/// <summary>
	/// Adds the stage enemies.
	/// </summary>
	/// <param name='count'>
	/// Count.
	/// </param>
	public void AddStageEnemies (int count)
	{
		stageEnemies += count;
		// Spreads only the width still left over the enemies still left; e.g. width 400, step 20,
		// 5 killed, total raised to 30 gives 300 / 25 = 12 per step.
		stepSize = (1.0f / (float)(stageEnemies - killedCounter)) * ((stageEnemies - count - killedCounter) * stepSize);
	}
	
	
	/// <summary>
	/// Units the dead.
	/// </summary>
	/// <param name='sender'>
	/// Sender.
	/// </param>
	public void UnitDead (object sender)
	{	
		killedCounter++;	
		// responser message
		// check hero is dead.
		// then make progress bar localPosition.x to initial point
		  Character character = (Character)sender;
		
			// A hero death sends the bar, the marker and the kill count back to the start.
			if (character.UnitType == UnitType.Hero)
			{
	            //change bar to first position to start restart progress
	            waveBar.fillAmount = 0;
				killedCounter = 0;
				if(wavePoint != null)
					wavePoint.gameObject.transform.localPosition = new Vector3(0, wavePoint.gameObject.transform.localPosition.y, wavePoint.gameObject.transform.localPosition.z);

			}
			// monster dead make bar move to next wave 
			else
			{
				if(wavePoint != null)
					wavePoint.gameObject.transform.localPosition = new Vector3(wavePoint.gameObject.transform.localPosition.x + stepSize, wavePoint.gameObject.transform.localPosition.y, wavePoint.gameObject.transform.localPosition.z);
				// The fill shows how many enemies were killed; e.g. 20 enemies with 5 killed gives
				// 0.25.
				waveBar.fillAmount = (float)killedCounter/ (float)stageEnemies;
			}

	}
}
