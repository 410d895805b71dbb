// Tests of the game's own menu logic: the daily gift's day counting.
using System;
using UnityEngine;
using Xunit;

public class UiTests
{
	private static void AddConfig<T>(GameObject manager, Action<T> setData) where T : Configuration
	{
		GameObject child = new GameObject(typeof(T).Name);
		child.transform.parent = manager.transform;
		setData(child.AddComponent<T>());
	}

	private static TextAsset Data(string name)
	{
		return Resources.Load("Data/" + name) as TextAsset;
	}

	/// <summary>
	/// Moves the saved first-visit and first-award dates back, as if that many days had passed.
	/// </summary>
	private static void PassDays(UserProfileManager profiles, int days)
	{
		DateTime visit = profiles.FirstVisitTime.AddDays(-days);
		PlayerPrefs.SetInt("FirstVisitYear", visit.Year);
		PlayerPrefs.SetInt("FirstVisitMonth", visit.Month);
		PlayerPrefs.SetInt("FirstVisitDay", visit.Day);
		profiles.FirstAwardDayTime = profiles.FirstAwardDayTime.AddDays(-days);
	}

	[Fact]
	public void TheDailyGiftCountsTheDaysOfItsRun()
	{
		Host.Reset();
		Host.BeginLayout();
		GameObject manager = new GameObject("Manager");
		manager.AddComponent<Manager>();
		manager.AddComponent<PopupManager>();
		new GameObject("UserProfileManager").AddComponent<UserProfileManager>().transform.parent = manager.transform;
		new GameObject("DailyRewardManager").AddComponent<DailyRewardManager>().transform.parent = manager.transform;
		AddConfig<GiftConfiguration>(manager, c => c.giftDefinitionXmlName = Data("Gift"));
		AddConfig<ArmyUnitConfiguration>(manager, c => c.unitDefinitionXmlName = Data("ArmyUnit"));
		AddConfig<SpecialAttackConfiguration>(manager, c => c.spDefinitionXmlName = Data("SpecialAttack"));
		AddConfig<GameConfiguration>(manager, c => c.gameDefinitionXmlName = Data("Game"));
		AddConfig<EnvUnitConfiguration>(manager, c => c.envUnitDefinitionXmlName = Data("EnvUnit"));
		AddConfig<ItemConfiguration>(manager, c => c.itemDefinitionXmlName = Data("Item"));
		AddConfig<DungeonConfiguration>(manager, c => c.dungeonDefinitionXmlName = Data("Dungeon"));
		Host.EndLayout();
		Host.Step(0.02f);

		DailyRewardManager daily = Manager.DailyRewardManager;
		UserProfileManager profiles = Manager.UserProfileManager;
		// As on a first start.
		profiles.RestoreDefaultProfile("Hero1");
		int coins = profiles.GetSelectedProfile().Coins;

		// The first visit starts a run at day 1 (100 coins); once awarded, nothing more today.
		Assert.True(daily.HasDailyReward());
		Assert.Equal(1, daily.AwardGift);
		daily.ShowDailyRewardPopup();
		Assert.Equal(coins + 100, profiles.GetSelectedProfile().Coins);
		Assert.False(daily.HasDailyReward());
		Assert.Equal(1, daily.AwardGift);

		PassDays(profiles, 1);
		Assert.True(daily.HasDailyReward());
		Assert.Equal(2, daily.AwardGift);
		daily.ShowDailyRewardPopup();

		// A missed day is lost: two days later comes day 4.
		PassDays(profiles, 2);
		Assert.Equal(4, daily.AwardGift);
		daily.ShowDailyRewardPopup();

		// Past the seventh day the next award starts a new run.
		PassDays(profiles, 4);
		Assert.True(daily.HasDailyReward());
		Assert.Equal(1, daily.AwardGift);
		daily.ShowDailyRewardPopup();
		PassDays(profiles, 1);
		Assert.Equal(2, daily.AwardGift);
	}
}
