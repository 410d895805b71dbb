// Tests of the data layer: the configurations reading the shipped XML files under src/Resources/Data.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DataTests
{
	private static List<string> Keys(IEnumerable definitions)
	{
		List<string> keys = new List<string>();
		foreach (Definition def in definitions)
		{
			keys.Add(def.Key);
		}
		return keys;
	}

	[Fact]
	public void LevelLookupGivesTheLevelEntryOrThePlaceholder()
	{
		Layout.Manager();
		ArmyUnitConfiguration units = Manager.ArmyUnitConfig;
		ItemConfiguration items = Manager.ItemConfig;

		ObjectLevelDefinition level = units.GetSpecificLevel("Hero1", 2);
		Assert.Equal("2", level.LevelNum);
		Assert.Same(units.GetDefinitionByInternalKey("Hero1").LevelArray[1], level);
		Assert.Equal("360", level.GetAttributeValue("maxLife"));
		Assert.Equal("Max", units.GetSpecificLevel("Hero1", 3).GetAttributeValue("upgradePrice"));

		// Level -1 (not owned) is a placeholder, also for an item, which has no levels.
		Assert.Equal("-1", units.GetSpecificLevel("Slayer", -1).LevelNum);
		Assert.Equal("-1", items.GetSpecificLevel("CI07_MPPotion", -1).LevelNum);
		Assert.Null(units.GetSpecificLevel("Slayer", -1).GetAttributeValue("maxLife"));

		Assert.Null(units.GetDefinitionByInternalKey("NoSuchUnit"));
	}

	[Fact]
	public void FiltersPickTheDefinitionsByTheirAttributes()
	{
		Layout.Manager();
		ArmyUnitConfiguration units = Manager.ArmyUnitConfig;
		ItemConfiguration items = Manager.ItemConfig;
		EnvUnitConfiguration envUnits = Manager.EnvUnitConfig;

		Assert.Equal(new List<string> { "Slayer", "Gunner", "Mage" }, Keys(units.GetAutoHeroList()));
		Assert.Equal(new List<string> { "Trump", "Belz", "Nocturneas", "Flamba" }, Keys(units.GetSummonableUnitList()));
		Assert.Equal(new List<string> { "Belz" }, Keys(units.GetSummonUnitListByUnlockLevel(3)));
		Assert.Equal(new List<string> { "CI07_MPPotion", "CI06_SuperArmorPotion" }, Keys(items.GetSharedInGameItemList()));
		Assert.Equal(new List<string> { "CI17_RevivePotion" }, Keys(items.GetPVEInGameItemList()));
		Assert.Contains("CI20_EPPotion", Keys(items.BeforeItemList));
		Assert.Equal(new List<string> { "Tower" }, Keys(envUnits.EnvUnitList));
		Assert.Equal("PortalA", envUnits.BaseDef.Key);
	}

	[Fact]
	public void ADungeonStageMapsToItsLevel()
	{
		Layout.Manager();
		DungeonConfiguration dungeons = Manager.DungeonConfig;
		LevelConfiguration levels = Manager.LevelConfig;

		Assert.Equal(2, dungeons.GetTotalDungeons());
		Assert.Equal(20, dungeons.GetTotalStages(2));
		Assert.Equal(1, dungeons.GetStageLevel(1, 1));
		Assert.Equal(25, dungeons.GetStageLevel(2, 5));
		Assert.Equal(40, levels.GetTotalLevel());
		Assert.Equal(2, dungeons.getDungeonSetting(2).Id);
		Assert.Equal(20, dungeons.GetStagePointDefinition(1).AttributeMap.Count);

		Definition setting = levels.GetLevelSetting(dungeons.GetStageLevel(2, 5));
		Assert.Equal("dungeon02", setting.GetAttributeValue("stageBackground"));
		Assert.Equal("290", setting.GetAttributeValue("award"));
	}

	[Fact]
	public void ALevelHandsOutItsWavesAndArmies()
	{
		Layout.Manager();
		ArmyUnitConfiguration units = Manager.ArmyUnitConfig;

		// The boss stage of the first dungeon: four waves, the last one critical.
		LevelDefinition level = Manager.LevelConfig.GetLevel(20);
		Assert.Equal(4, level.WaveList.Count);
		Assert.Equal("1.5", level.LevelSetting["bonusRate"]);
		Assert.Equal("1", level.LimitedItem["CI07_MPPotion"]);
		Assert.Equal("E_Orc", level.DisplayEnemy["position2"]);

		level.ResetIterator();
		WaveDefinition wave = level.MoveToNextWave();
		Assert.Equal(1, level.GetCursor());
		Assert.Equal(3f, wave.WaveInterval);
		Assert.False(wave.CriticalWave);
		int armies = 0;
		while (level.HasNextWave())
		{
			while (wave.HasNextArmy())
			{
				Definition army = wave.MoveToNextArmy();
				// The armies are the units' own definitions, the same object for the same key.
				Assert.Same(units.GetDefinitionByInternalKey(army.Key), army);
				armies++;
			}
			Assert.Equal(wave.ArmyCount(), wave.GetCursor());
			wave = level.MoveToNextWave();
		}
		Assert.Equal(4, level.GetCursor());
		Assert.True(wave.CriticalWave);
		Assert.Equal(new List<string> { "E_Orc", "E_Orc", "E_Orc", "E_Goblin", "E_Goblin" }, Keys(wave.ArmyList));
		Assert.Equal(18, armies);
	}

	[Fact]
	public void AHeroHasItsSkillsWithOneDefault()
	{
		Layout.Manager();
		SpecialAttackConfiguration skills = Manager.SpConfig;

		List<Definition> heroSkills = skills.GetHeroSPList("Hero2");
		Assert.Equal(new List<string> { "HEROSP05", "HEROSP06", "HEROSP07", "HEROSP08" }, Keys(heroSkills));
		List<string> defaults = new List<string>();
		foreach (Definition skill in heroSkills)
		{
			if (skill.GetAttributeValue("Default") == "1")
			{
				defaults.Add(skill.Key);
			}
		}
		Assert.Equal(new List<string> { "HEROSP05" }, defaults);

		ObjectLevelDefinition level = skills.GetSpecificLevel("HEROSP06", 2);
		Assert.Equal("48", level.GetAttributeValue(skills.KEY_ATTACK_DAMAGE[0]));
		Assert.Equal("2", skills.GetDefinitionByInternalKey("HEROSP06").GetAttributeValue(skills.KEY_ATTACK_HIT_COUNT[0]));
		Assert.Equal(new List<string> { "HEROSP10" }, Keys(skills.GetSpUnitListByUnlockLevel("Hero3", 4)));
	}
}
