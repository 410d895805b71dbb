/*
 * PlayMaker action that, on entering its state, resets the combo of the RangedAttack on the target
 * object. Objects without one are left alone.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory(ActionCategory.Gameplay)]
    [Tooltip("Reset combo of ranged attack.")]
    public class ResetRangedCombo : FsmStateAction {
        [RequiredField]
        [Tooltip("Character to cool down.")]
        public FsmOwnerDefault gameObject;

        public override void Reset() {
            gameObject = null;
        }

        /// <summary>
        /// Runs once per state entry and has no per-frame update.
        /// </summary>
        public override void OnEnter() {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            RangedAttack attack = go.GetComponent<RangedAttack>();
            if (attack != null) {
                attack.ResetCombo();
            }
        }
    }
}
