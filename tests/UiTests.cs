// Tests of the game's own menu logic: the daily gift's day counting.
using System;
using UnityEngine;
using Xunit;

public class UiTests
{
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
		Layout.Manager();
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
