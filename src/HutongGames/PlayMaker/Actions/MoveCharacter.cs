/*
 * Walks a Character sideways each fixed step and then clamps it with EnvManager.BoundInMap.
 * OnEnter caches the transform and Character, sets a starting MoveDirection for non-Hero
 * characters, and finds the EnvManager on "GameCore". OnFixedUpdate reads MoveDirection fresh
 * every step, so code that changes it also redirects the walk.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip("Check if a character need move and send an event.")]
    public class MoveCharacter : FsmStateAction
    {
        private const float MOVE_FACTOR = 0.006F;

        private const float MAX_DISTANCE = 3.0F;

        [RequiredField]
        [CheckForComponent(typeof(Character))]
        [Tooltip("GameObject to move.")]
        public FsmOwnerDefault gameObject;

        public Character.Direction direction;

        private Transform transform;

        private Character character;

        private EnvManager envManager;

        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);
            this.transform = go.transform;
            this.character = go.GetComponent<Character>();

            // A Hero keeps whatever MoveDirection it already has. Other characters start by owner:
            // player units head Right and the rest head Left.
            if (!(this.character is Hero))
            {
                if (this.character.UnitOwner == UnitOwner.Player)
                {
                    this.character.MoveDirection = Character.Direction.Right;
                }
                else
                {
                    this.character.MoveDirection = Character.Direction.Left;
                }
            }

            this.envManager = GameObject.Find("GameCore").GetComponent<EnvManager>();
        }

        public override void OnFixedUpdate()
        {
            if (this.transform != null && this.character != null)
            {
                Move(this.character.MoveDirection, this.character);
            }
        }

        /// <summary>
        /// Public and takes any Character, but it uses this action's cached envManager, so OnEnter
        /// must have run first. Example: MoveSpeed 5 shifts x by 5 × 0.006 = 0.03 local units per
        /// call. Direction.None leaves x unchanged, yet still writes the position back and applies
        /// the bounds.
        /// </summary>
        public void Move(Character.Direction moveDirection, Character character)
        {
            var localPosition = character.transform.localPosition;

            switch (moveDirection)
            {
                case Character.Direction.Left:
                    localPosition.x -= character.MoveSpeed * MOVE_FACTOR;
                    break;
                case Character.Direction.Right:
                    localPosition.x += character.MoveSpeed * MOVE_FACTOR;
                    break;
            }

            character.transform.localPosition = localPosition;

            // Same bound offsets as Knockback: -MAX_DISTANCE goes first for player units and
            // second for all others.
            if (character.UnitOwner == UnitOwner.Player)
            {
                this.envManager.BoundInMap(character.gameObject, -MAX_DISTANCE, 0);
            }
            else
            {
                this.envManager.BoundInMap(character.gameObject, 0, -MAX_DISTANCE);
            }
        }
    }
}
