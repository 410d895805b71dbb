/*
 * Starts a knockback on the owner's Character when the state is entered. Then, each fixed step, it
 * passes the character to the EnvManager found on the "GameCore" object to keep it within the map.
 * The Character and EnvManager are both cached on entry.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip("Accumulate combo of melee attack.")]
    public class Knockback : FsmStateAction
    {
        private const float MAX_DISTANCE = 3.0F;

        [RequiredField]
        [CheckForComponent(typeof(Character))]
        [Tooltip("Character to cool down.")]
        public FsmOwnerDefault gameObject;

        private Character character;

        private EnvManager envManager;

        public override void Reset()
        {
            this.gameObject = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            this.character = go.GetComponent<Character>();

            this.character.Knockback();

            this.envManager = GameObject.Find("GameCore").GetComponent<EnvManager>();
        }

        public override void OnFixedUpdate()
        {
            // Player-owned characters pass -MAX_DISTANCE (-3) as the first offset and 0 as the
            // second; every other owner gets them swapped.
            if (this.character.UnitOwner == UnitOwner.Player)
            {
                this.envManager.BoundInMap(this.character.gameObject, -MAX_DISTANCE, 0);
            }
            else
            {
                this.envManager.BoundInMap(this.character.gameObject, 0, -MAX_DISTANCE);
            }
        }
    }
}
