using System.Collections;

/// <summary>
/// ArmyList holds the unit Definitions from ArmyUnitConfig in spawn order; the iterator hands
/// them out one by one, and GetCursor is the number handed out so far.
/// </summary>
public class WaveDefinition {
	private bool criticalWave;
	private float waveInterval;
	private ArrayList armyList = new ArrayList();
	private int cursor;

	public WaveDefinition(bool criticalWave, float waveInterval) {
		this.criticalWave = criticalWave;
		this.waveInterval = waveInterval;
	}

	public bool CriticalWave {
		get { return criticalWave; }
	}

	/// <summary>
	/// Seconds of the game timer before the wave starts spawning.
	/// </summary>
	public float WaveInterval {
		get { return waveInterval; }
	}

	public ArrayList ArmyList {
		get { return armyList; }
	}

	public void ResetIterator() {
		cursor = 0;
	}

	public bool HasNextArmy() {
		return cursor < armyList.Count;
	}

	public Definition MoveToNextArmy() {
		Definition army = (Definition)armyList[cursor];
		cursor++;
		return army;
	}

	public int GetCursor() {
		return cursor;
	}

	public int ArmyCount() {
		return armyList.Count;
	}
}
