// Tests of mended slips that jobs rest on: a price paid through UpgradeManager lowers the balance.
using UnityEngine;
using Xunit;

public class SlipsTests
{
	[Fact]
	public void AnUpgradeIsPaidFromTheBalance()
	{
		Layout.Manager();
		Host.Step(0.02f);

		Manager.UserProfileManager.RestoreDefaultProfile("Hero1");
		UpgradeManager upgrades = Manager.UpgradeManager;
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();

		// A negative price credits; Hero1's level 1 costs 100 coins to raise.
		int coins = profile.Coins + 300;
		Assert.Equal(coins, upgrades.Purchase(BuyUnit.Coins, -300));
		Assert.True(upgrades.Upgrade(PurchaseType.Hero, Manager.ArmyUnitConfig, "Hero1"));
		Assert.Equal(2, profile.HeroLevel);
		Assert.Equal(coins - 100, profile.Coins);
	}
}
