using System.Collections;
using System.Collections.Generic;

/// <summary>
/// LevelSetting, LimitedItem and DisplayEnemy are the attributes of the level's "setting",
/// "limitedItem" and "displayEnemy" objects. The wave iterator hands out WaveList in order, and
/// GetCursor is the number of the current wave.
/// </summary>
public class LevelDefinition {
	private Dictionary<string, string> levelSetting;
	private Dictionary<string, string> limitedItem;
	private Dictionary<string, string> displayEnemy;
	private ArrayList waveList = new ArrayList();
	private int cursor;

	public LevelDefinition(Dictionary<string, string> levelSetting, Dictionary<string, string> limitedItem, Dictionary<string, string> displayEnemy) {
		this.levelSetting = levelSetting;
		this.limitedItem = limitedItem;
		this.displayEnemy = displayEnemy;
	}

	public Dictionary<string, string> LevelSetting {
		get { return levelSetting; }
	}

	/// <summary>
	/// Item key to the most of it that may drop in the level.
	/// </summary>
	public Dictionary<string, string> LimitedItem {
		get { return limitedItem; }
	}

	/// <summary>
	/// "position1", "position2"... to the unit key shown in the stage preview.
	/// </summary>
	public Dictionary<string, string> DisplayEnemy {
		get { return displayEnemy; }
	}

	public ArrayList WaveList {
		get { return waveList; }
	}

	public void ResetIterator() {
		cursor = 0;
	}

	public bool HasNextWave() {
		return cursor < waveList.Count;
	}

	public WaveDefinition MoveToNextWave() {
		WaveDefinition wave = (WaveDefinition)waveList[cursor];
		cursor++;
		wave.ResetIterator();
		return wave;
	}

	public int GetCursor() {
		return cursor;
	}
}
