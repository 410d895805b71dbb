// Tests of the level data that the battle job tests do not reach: their stage has no critical wave.
using Xunit;

public class DataTests
{
	[Fact]
	public void ALevelsLastWaveIsCritical()
	{
		Layout.Manager();

		// The boss stage of the first dungeon: four waves, the last one critical.
		LevelDefinition level = Manager.LevelConfig.GetLevel(20);
		level.ResetIterator();
		WaveDefinition wave = level.MoveToNextWave();
		Assert.False(wave.CriticalWave);
		while (level.HasNextWave())
		{
			wave = level.MoveToNextWave();
		}
		Assert.Equal(4, level.GetCursor());
		Assert.True(wave.CriticalWave);
	}
}
