/*
 * Ticks a MeleeAttack's cooldown for as long as the state runs. The component is looked up once on
 * entry and then fed the step time on every fixed update.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip(" on a Game Object.")]
    public class CoolDownMeleeAttack : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Character))]
        [Tooltip("Character to cool down.")]
        public FsmOwnerDefault gameObject;

        private MeleeAttack meleeAttack;

        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            this.meleeAttack = go.GetComponent<MeleeAttack>();
        }

        public override void OnFixedUpdate()
        {
            // Without a MeleeAttack each fixed step does nothing. In this callback deltaTime
            // equals the fixed timestep.
            if (this.meleeAttack != null)
            {
                this.meleeAttack.CoolDown(Time.deltaTime);
            }
        }
    }
}
