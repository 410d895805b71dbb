/*
 * Spawns the enemy waves of a PVE level over time. Start picks the level from the profile's
 * current dungeon and stage and positions the level's wave iterator. Every frame, CheckWaveSpawn
 * spawns at most one army per second once the wave interval has passed, then advances to the next
 * wave or sets IsFinishWave. A critical wave starts held by pendingSpwan; UnitDead releases it two
 * seconds after the enemy count drops to two or fewer.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class WaveResolver : MonoBehaviour 
{

	const float SPAWN_TIME_UNIT = 1.0f;
	
	private UnitManager unitManager;
	private LevelConfiguration levelConfig;
	
	private GameTimer wavetimer;
	
	public event CriticalWaveEvent criticalWaveHandler;

	private int currentLevel;

	private float lastWaveTime;
	/// <summary>
	/// Timer second of the last spawn; lastWaveTime is set instead when a wave runs out of armies.
	/// </summary>
	private float lastSpawnTime;
	
	private LevelDefinition levelDefinition;
	private WaveDefinition nextWave;
	
	private bool isFinishWave;
	/// <summary>
	/// True while a critical wave is held; only the PendingSpwan coroutine clears it.
	/// </summary>
	private bool pendingSpwan;
	
	
	public bool IsFinishWave
	{
		get {return isFinishWave;}
		set {isFinishWave = value;}
	}
	

	public void Start()
	{
		unitManager = GetComponent<UnitManager>();
		wavetimer = GameObject.Find("Timer").GetComponent<GameTimer>();
		levelConfig = Manager.LevelConfig;
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		currentLevel = Manager.DungeonConfig.GetStageLevel(profile.CurrentDungeon, profile.CurrentStage);
		
		//Chon cap do user de chay wave
		if(profile.GameMode == GamePlayMode.PVE){
			// Other modes leave levelDefinition and nextWave null, and UnitDead then returns
			// early.
			SetupWaveResolver(currentLevel);
		}
		
	}
	
	public void Update()
	{
		CheckWaveSpawn();
	}
	
	public void UnitDead(object sender)
	{
		if (nextWave == null)
		{
			return;
		}
		
		if(!isFinishWave){
			if(nextWave.CriticalWave ){
				// Restarting the coroutine by name on each such death makes the two-second delay
				// count from the latest death.
				if( unitManager.UnitCounter.EnemySpawnList.Count <= 2){
					if (criticalWaveHandler != null) {criticalWaveHandler();}
					StopCoroutine("PendingSpwan");
					StartCoroutine("PendingSpwan");
				}
			}
		}
	}
	
	private void CheckWaveSpawn()
	{
		try{
			if (!isFinishWave)
			{
				// For example, with an interval of 5 and the last wave ending at second 20,
				// spawning resumes after second 25.
				if(wavetimer.GetTimeBaseOnSecond() - lastWaveTime > nextWave.WaveInterval && !pendingSpwan ){
					if(nextWave.HasNextArmy() && wavetimer.GetTimeBaseOnSecond() - lastSpawnTime > SPAWN_TIME_UNIT ){
						
						Definition army = nextWave.MoveToNextArmy();
						string name = GetSpawnEnemyName(levelDefinition.GetCursor(), nextWave.GetCursor(), army.Key);
						
						unitManager.UnitSpawn(name, army, unitManager.GetNextSpawnPosition(army, UnitOwner.Enemy), UnitOwner.Enemy);
						lastSpawnTime = wavetimer.GetTimeBaseOnSecond();
					}
					
					if(!nextWave.HasNextArmy()){
						lastWaveTime = wavetimer.GetTimeBaseOnSecond();
						
						if(levelDefinition.HasNextWave()){
							nextWave = levelDefinition.MoveToNextWave();
							
							// A critical next wave starts held until UnitDead releases it.
							pendingSpwan = nextWave.CriticalWave;
							
							Debug.Log("Last Wave Time : " + lastWaveTime);
							Debug.Log("wave : " + levelDefinition.GetCursor() + ", Army count : " + nextWave.ArmyCount());
						}else{
							isFinishWave = true;
							Debug.Log("Finish all Wave, Time : " + lastWaveTime);
						}
						
					}
				}
			}
		}catch(Exception ex){
			Debug.Log(ex.Message);
		}
	}
	
	private IEnumerator PendingSpwan()
	{
		yield return new WaitForSeconds(2);
		pendingSpwan = false;
	}
	
	private void SetupWaveResolver(int level)
	{
		lastWaveTime = 0;
		levelDefinition = levelConfig.GetLevel(level);
		levelDefinition.ResetIterator();
		nextWave = levelDefinition.MoveToNextWave();
		
		Debug.Log("Last Wave Time : " + lastWaveTime);
		
		
	}
	
	private string GetSpawnEnemyName(int waveNo, int count, string unitKey)
	{
		// For example, wave 3, army 7 and unit key "Orc" give "Wave03_07_Orc".
		return "Wave" + waveNo.ToString("00") + "_" +  count.ToString("00") + "_" + unitKey;
	}
	
	/// <summary>
	/// Writes a debug text under the "WaveResolver" key of ScreenDebug.screenMessage, replacing any
	/// earlier message there.
	/// </summary>
	public void OnGUI2(){
		string message = wavetimer.FormatTime + "\n";
		
		
		message += "Unit Spawn Time : " + lastSpawnTime.ToString(".00");
		message += "\nwave : " + levelDefinition.GetCursor() + ", Army count : " + nextWave.ArmyCount();
		
		string key = "WaveResolver";
		if(ScreenDebug.screenMessage.ContainsKey(key)){
			ScreenDebug.screenMessage[key] = message;
		}else{
			ScreenDebug.screenMessage.Add(key, message);
		}
		
	}
}
