/*
 * PlayMaker action that swaps the unit's sprite clip by health every frame while its state is
 * active. When Hp drops below half of MaxHp, Idle switches to Damage, or to Half if there is no
 * Damage clip. Damage switches to Half once that clip has run out, and Half returns to Idle once
 * Hp is at least half again.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory(ActionCategory.Gameplay)]
    [Tooltip("Update appearance.")]
    public class UpdateAppearance : FsmStateAction {
        private const string IDLE_ANIMATION_NAME = "Idle";
        private const string DAMAGE_ANIMATION_NAME = "Damage";
        private const string HALF_ANIMATION_NAME = "Half";

        [RequiredField]
        [Tooltip("Unit.")]
        public FsmOwnerDefault gameObject;
        
        private exSpriteAnimation spriteAnimation;
        private exSpriteAnimState anim;
        private Unit unit;

        public override void Reset() {
            gameObject = null;
        }

        /// <summary>
        /// Caches the sprite animation and the unit for OnUpdate, so the target must carry both
        /// components.
        /// </summary>
        public override void OnEnter() {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            spriteAnimation = go.GetComponent<exSpriteAnimation>();
            unit = go.GetComponent<Unit>();
        }

        public override void OnUpdate() {
            anim = spriteAnimation.GetCurrentAnimation();

            if (anim != null) {
                if (anim.name.Equals(DAMAGE_ANIMATION_NAME)) {
                    // Only a ClampForever Damage clip hands over to Half; in any other wrap mode
                    // this check never switches it.
                    if (anim.wrapMode == WrapMode.ClampForever && anim.time > anim.length) {
                        spriteAnimation.Play(HALF_ANIMATION_NAME);
                    }
                } else if (anim.name.Equals(IDLE_ANIMATION_NAME)) {
                    // Example: with MaxHp 100 the clip switches below 50 and returns at exactly
                    // 50. MaxHp 25 gives a threshold of 12.5.
                    if (unit.Hp < unit.MaxHp / 2f) {
                        if (spriteAnimation.GetAnimation(DAMAGE_ANIMATION_NAME) != null) {
                            spriteAnimation.Play(DAMAGE_ANIMATION_NAME);
                        } else {
                            spriteAnimation.Play(HALF_ANIMATION_NAME);
                        }
                    }
                } else if (anim.name.Equals(HALF_ANIMATION_NAME)) {
                    if (unit.Hp >= unit.MaxHp / 2f) {
                        spriteAnimation.Play(IDLE_ANIMATION_NAME);
                    }
                }
            }
        }
    }
}
