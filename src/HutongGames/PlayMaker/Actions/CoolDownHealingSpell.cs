/*
 * Advances a HealingSpell's cooldown while the state is active. OnEnter caches the component from
 * the owner, and each fixed step hands the elapsed time to CoolDown.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip(" on a Game Object.")]
    public class CoolDownHealingSpell : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Character))]
        [Tooltip("Character to cool down.")]
        public FsmOwnerDefault gameObject;

        private HealingSpell healingSpell;

        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            this.healingSpell = go.GetComponent<HealingSpell>();
        }

        public override void OnFixedUpdate()
        {
            if (this.healingSpell != null)
            {
                // Inside a fixed-step callback Unity's Time.deltaTime returns the fixed timestep,
                // for example 0.02 s at the default rate.
                this.healingSpell.CoolDown(Time.deltaTime);
            }
        }
    }
}
