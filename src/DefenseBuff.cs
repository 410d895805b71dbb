/*
 * Adds the buff sum to the unit's Defense on top of the value captured at Awake, and restores that
 * value on Reset.
 */
using UnityEngine;

public class DefenseBuff : Buff {
	private Unit unit;
	private float originalDefense;

	protected override void Awake() {
		base.Awake();

		unit = GetComponent<Unit>();
		originalDefense = unit.Defense;
	}

	protected override void Reset() {
		unit.Defense = originalDefense;
	}

	protected override void UpdateValue(float value) {
		unit.Defense = originalDefense + value;
	}
}
