/*
 * On entry resets the combo on the owner's MeleeAttack, whose currentCombo
 * PlayMeleeAttackAnimation appends to clip names. An owner without MeleeAttack is left alone.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip("Reset combo of melee attack.")]
    public class ResetMeleeCombo : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Character to cool down.")]
        public FsmOwnerDefault gameObject;

        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            MeleeAttack meleeAttack = go.GetComponent<MeleeAttack>();

            if (meleeAttack != null)
            {
                // Called once per state entry; nothing runs per frame.
                meleeAttack.ResetCombo();
            }
        }
    }
}
