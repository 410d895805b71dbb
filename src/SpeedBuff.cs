/*
 * Remembers each spawned unit's move speed the first time it is seen and sets every listed unit to
 * that speed times the buff sum. On Reset it restores the remembered speeds of units still listed.
 * Units spawned while the buff runs are recorded on the next UpdateValue and scaled too.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scales the move speed of every unit in the spawn list of the side whose unit this component is on.
/// </summary>
public class SpeedBuff : Buff {
	protected const string RESOURCE_EFFECT = "Effect/Item/moveup/moveup_effect";

	private Character character;
	private float originalSpeed;

	private UnitManager unitManager;
	/// <summary>
	/// Keyed like the spawn list and never cleared, so a key that returns later gets back the speed
	/// first recorded for it.
	/// </summary>
	private Dictionary<string, float> resetSpawnList;
	
	protected exSpriteAnimation effectAnimation;

	protected override void Awake() {
		base.Awake();
		unitManager = GameObject.Find("GameCore").GetComponent<UnitManager>();
		character = GetComponent<Character>();
		resetSpawnList = new Dictionary<string,float>();
		foreach(KeyValuePair<string, Character> keyvalue in SpawnList) {
			resetSpawnList.Add(keyvalue.Key, keyvalue.Value.MoveSpeed);
		}
	}

	public override void AddBuff(BuffData buff) {
		base.AddBuff(buff);
		
		GameObject buffEffect = (GameObject)Instantiate(Resources.Load(RESOURCE_EFFECT, typeof(GameObject)));
		buffEffect.transform.parent = this.collider.transform;
		buffEffect.transform.localPosition = new Vector3(0, 0, 1);
		
		effectAnimation = buffEffect.GetComponent<exSpriteAnimation>();
	}
	
	protected override void Reset() {
		foreach(KeyValuePair<string, Character> keyvalue in SpawnList) {
			if(resetSpawnList.ContainsKey(keyvalue.Key)) {
				keyvalue.Value.MoveSpeed = resetSpawnList[keyvalue.Key];
			}
		}
		
		Destroy(effectAnimation.gameObject);
		
		Debug.Log("Reset SpeedBuff " + Time.renderedFrameCount);
	}
	
	protected override void UpdateValue(float value) {
		Dictionary<string, Character> updateList = SpawnList;
		foreach (KeyValuePair<string, Character> keyvalue in updateList) {
			if(!resetSpawnList.ContainsKey(keyvalue.Key)) {
				resetSpawnList.Add(keyvalue.Key, keyvalue.Value.MoveSpeed);
			}
			// Multiplies the stored base, not the current speed, so updates don't compound: a base
			// of 2 with a sum of 1.5 always gives 3.
			keyvalue.Value.MoveSpeed = resetSpawnList[keyvalue.Key] * value;
		}
		// The setter picks the side again from the character's owner.
		SpawnList = updateList;
	}

	/// <summary>
	/// The spawn list of the side that owns the unit carrying the buff.
	/// </summary>
	private Dictionary<string, Character> SpawnList {
		get {
			return character.UnitOwner == UnitOwner.Player ? unitManager.UnitCounter.PlayerSpawnList : unitManager.UnitCounter.EnemySpawnList;
		}
		set {
			if(character.UnitOwner == UnitOwner.Player)
				unitManager.UnitCounter.PlayerSpawnList = value;
			else
				unitManager.UnitCounter.EnemySpawnList = value;
		}
	}
}
