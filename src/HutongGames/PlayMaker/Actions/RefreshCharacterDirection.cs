/*
 * Keeps a character's sprite facing in line with its MoveDirection by flipping exSprite.scale.x.
 * OnEnter caches the Character and exSprite from the owner, and OnUpdate applies RefreshDirection
 * every frame. OnExit can restore the unflipped scale.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip("Check if a character need move and send an event.")]
    public class RefreshCharacterDirection : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Character))]
        [CheckForComponent(typeof(exSprite))]
        [Tooltip("Character to check.")]
        public FsmOwnerDefault gameObject;

        [Tooltip("Reset on exit?")]
        public bool resetOnExit;

        private Character character;

        private exSprite sprite;

        public override void Reset()
        {
            gameObject = null;
            resetOnExit = false;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            this.character = go.GetComponent<Character>();
            this.sprite = go.GetComponent<exSprite>();
        }

        public override void OnUpdate()
        {
            if (this.character != null && this.sprite != null)
            {
                RefreshDirection(this.character, this.sprite);
            }
        }

        /// <summary>
        /// Player units get scale.x -1 for Left and 1 for Right, and all other owners get the
        /// reverse. For example, an enemy moving Right gets (-1, 1). Being static, it can apply the
        /// same rule outside this action.
        /// </summary>
        public static void RefreshDirection(Character character, exSprite sprite)
        {
            switch (character.MoveDirection)
            {
                case Character.Direction.Left:
                    if (character.UnitOwner == UnitOwner.Player)
                    {
                        // The scale is written only when x differs, which avoids reassigning it
                        // every frame; any write also sets y back to 1.
                        if (sprite.scale.x != -1)
                        {
                            sprite.scale = new Vector2(-1, 1);
                        }
                    }
                    else
                    {
                        if (sprite.scale.x != 1)
                        {
                            sprite.scale = new Vector2(1, 1);
                        }
                    }

                    break;
                case Character.Direction.Right:
                    if (character.UnitOwner == UnitOwner.Player)
                    {
                        if (sprite.scale.x != 1)
                        {
                            sprite.scale = new Vector2(1, 1);
                        }
                    }
                    else
                    {
                        if (sprite.scale.x != -1)
                        {
                            sprite.scale = new Vector2(-1, 1);
                        }
                    }
                    break;
                // Standing still always shows the unflipped sprite, whatever the owner.
                case Character.Direction.None:
                    if (sprite.scale.x != 1)
                    {
                        sprite.scale = new Vector2(1, 1);
                    }
                    break;
            }
        }

        public override void OnExit()
        {
            if (this.resetOnExit)
            {
                if (this.sprite != null)
                {
                    // Restores (1, 1) regardless of the direction last applied.
                    this.sprite.GetComponent<exSprite>().scale = new Vector2(1, 1);
                }
            }
        }
    }
}
