// Tests of mended slips that jobs rest on: a price paid through UpgradeManager lowers the balance.
using System;
using UnityEngine;
using Xunit;

public class SlipsTests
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

	[Fact]
	public void AnUpgradeIsPaidFromTheBalance()
	{
		Host.Reset();
		Host.BeginLayout();
		GameObject manager = new GameObject("Manager");
		manager.AddComponent<Manager>();
		new GameObject("UserProfileManager").AddComponent<UserProfileManager>().transform.parent = manager.transform;
		AddConfig<ArmyUnitConfiguration>(manager, c => c.unitDefinitionXmlName = Data("ArmyUnit"));
		AddConfig<SpecialAttackConfiguration>(manager, c => c.spDefinitionXmlName = Data("SpecialAttack"));
		AddConfig<GameConfiguration>(manager, c => c.gameDefinitionXmlName = Data("Game"));
		AddConfig<EnvUnitConfiguration>(manager, c => c.envUnitDefinitionXmlName = Data("EnvUnit"));
		AddConfig<ItemConfiguration>(manager, c => c.itemDefinitionXmlName = Data("Item"));
		AddConfig<DungeonConfiguration>(manager, c => c.dungeonDefinitionXmlName = Data("Dungeon"));
		Host.EndLayout();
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
