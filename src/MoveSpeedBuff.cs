/*
 * Multiplies the character's move speed by the buff sum and speeds up its Run clip, or Walk if
 * there is no Run. Reset restores the speed captured at Awake and sets the clip speed back to 1.
 */
using UnityEngine;

public class MoveSpeedBuff : Buff {
	private const string WALK_ANIMATION_NAME = "Walk";
	private const string RUN_ANIMATION_NAME = "Run";

	private Character character;
	private float originalMoveSpeed;

	private exSpriteAnimation spriteAnimation;
	private exSpriteAnimState moveAnimation;

	protected override void Awake() {
		base.Awake();
		
		character = GetComponent<Character>();
		originalMoveSpeed = character.MoveSpeed;

		spriteAnimation = GetComponent<exSpriteAnimation>();
		if ((moveAnimation = spriteAnimation.GetAnimation(RUN_ANIMATION_NAME)) == null) {
			moveAnimation = spriteAnimation.GetAnimation(WALK_ANIMATION_NAME);
		}
	}
	
	protected override void Reset() {
		character.MoveSpeed = originalMoveSpeed;
		if (moveAnimation != null) {
			moveAnimation.speed = 1;
		}
	}
	
	protected override void UpdateValue(float value) {
		// The sum is a factor, not an addend: 1.5 gives 1.5 times the speed and a clip speed of
		// 1.5, while 0 stops the character.
		character.MoveSpeed = originalMoveSpeed * value;
		if (moveAnimation != null) {
			moveAnimation.speed = character.MoveSpeed / originalMoveSpeed;
		}
	}
}
