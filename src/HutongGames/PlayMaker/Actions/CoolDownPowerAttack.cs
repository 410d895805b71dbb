/*
 * Counts down a PowerAttack's cooldown while the state runs, with the same cache-on-entry,
 * tick-on-fixed-update flow as the other cool-down actions.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip(" on a Game Object.")]
    public class CoolDownPowerAttack : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Character to cool down.")]
        public FsmOwnerDefault gameObject;

        private PowerAttack powerAttack;

        public override void Reset()
        {
            this.gameObject = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            this.powerAttack = go.GetComponent<PowerAttack>();
        }

        public override void OnFixedUpdate()
        {
            // A missing PowerAttack makes each step a no-op. Time.deltaTime here is the fixed
            // timestep.
            if (this.powerAttack != null)
            {
                this.powerAttack.CoolDown(Time.deltaTime);
            }
        }
    }
}
