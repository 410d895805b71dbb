/*
 * Adds the buff sum to the unit's MaxHp on top of the value captured at Awake, and restores it on
 * Reset. Current Hp is not touched.
 */
using UnityEngine;

public class MaxHpBuff : Buff {
	private Unit unit;
	private float originalMaxHp;

	protected override void Awake() {
		base.Awake();
		
		unit = GetComponent<Unit>();
		originalMaxHp = unit.MaxHp;
	}
	
	protected override void Reset() {
		unit.MaxHp = originalMaxHp;
	}
	
	protected override void UpdateValue(float value) {
		unit.MaxHp = originalMaxHp + value;
	}
}
