// Tests of the battle's clock and MP generator, laid out as the battle scene holds them and started by the
// GameCore FSM's StartInGame action.
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

public class BattleTests
{
	private GameTimer timer;

	// The Manager with the data and a new player's profile (MP generator level 1), then the "Timer" and the
	// "GameCore" whose FSM enters its play state at start.
	private void LayOutBattle()
	{
		Layout.Manager();
		Manager.UserProfileManager.RestoreDefaultProfile(Manager.UserProfileManager.GetSelectedHero());

		Host.BeginLayout();
		timer = new GameObject("Timer").AddComponent<GameTimer>();
		GameObject gameCore = new GameObject("GameCore");
		gameCore.AddComponent<MPGenerator>();
		StartInGame startInGame = new StartInGame();
		startInGame.spawnTimerObject = new FsmOwnerDefault { GameObject = timer.gameObject };
		gameCore.AddComponent<PlayMakerFSM>().Fsm.AddState("Play", startInGame);
		Host.EndLayout();
	}

	[Fact]
	public void TheMatchClockRunsToItsLimit()
	{
		LayOutBattle();
		timer.TimeLimit = 180;

		Host.Run(60, 0.5f);
		Assert.Equal(60, timer.GetTimeBaseOnSecond(), 1);
		Host.Run(119, 0.5f);
		Assert.False(timer.IsTimeUp());
		Host.Run(5, 0.5f);
		Assert.True(timer.IsTimeUp());
		Assert.Equal(180, timer.GetTimeBaseOnSecond());
	}

	[Fact]
	public void MPGrowsAtTheLevelsRateUpToItsCapacity()
	{
		LayOutBattle();

		// Level 1 makes 1 MP a second up to 10.
		Host.Run(4, 0.5f);
		Assert.Equal(4, MPGenerator.PlayerMP, 1);
		Host.Run(10, 0.5f);
		Assert.Equal(10, MPGenerator.PlayerMP);
	}
}
