/*
 * Speeds up every ranged attack combo clip to 1 plus the buff sum, and sets them back to 1 on
 * Reset.
 */
using UnityEngine;

public class RangedAttackSpeedBuff : Buff {
	private exSpriteAnimation spriteAnimation;
	private exSpriteAnimState[] rangedAttackAnimation;

	protected override void Awake() {
		base.Awake();
		
		RangedAttack rangedAttack = GetComponent<RangedAttack>();
		spriteAnimation = GetComponent<exSpriteAnimation>();
		rangedAttackAnimation = new exSpriteAnimState[rangedAttack.numberOfCombo];
		for(int i=0;i<rangedAttack.numberOfCombo;i++) {
			// Clip names are RangedAttack followed by a two-digit index, e.g. RangedAttack00 to
			// RangedAttack02 for three combos.
			rangedAttackAnimation[i] = spriteAnimation.GetAnimation("RangedAttack" + i.ToString("00"));
		}
	}
	
	protected override void Reset() {
		foreach (exSpriteAnimState st in rangedAttackAnimation) {
			st.speed = 1;
		}
	}
	
	protected override void UpdateValue(float value) {
		foreach (exSpriteAnimState st in rangedAttackAnimation) {
			st.speed = 1 + value;
		}
	}
}
