/*
 * Cools down a RangedAttack while the state is active. OnEnter finds the component on the owner,
 * and OnFixedUpdate passes the elapsed step time to its CoolDown every fixed step.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip(" on a Game Object.")]
    public class CoolDownRangedAttack : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Character))]
        [Tooltip("Character to cool down.")]
        public FsmOwnerDefault gameObject;

        private RangedAttack rangedAttack;

        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            this.rangedAttack = go.GetComponent<RangedAttack>();
        }

        public override void OnFixedUpdate()
        {
            // Without a RangedAttack nothing happens. In a fixed-step callback deltaTime yields
            // the fixed timestep.
            if (this.rangedAttack != null)
            {
                this.rangedAttack.CoolDown(Time.deltaTime);
            }
        }
    }
}
