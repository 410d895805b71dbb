/*
 * Waits on a Character's MoveDirection. OnEnter caches the Character from the owner target and
 * runs the check at once, and OnUpdate repeats the same check, so the event can fire on the first
 * frame or on any later one.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Sends sendEvent once the character's moving state matches yesOrNo, then finishes; until
    /// then it rechecks every frame.
    /// </summary>
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip("Check if a character need move and send an event.")]
    public class CheckNeedMove : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Character))]
        [Tooltip("Character to check.")]
        public FsmOwnerDefault gameObject;

        [Tooltip("Need or not?")]
        public FsmBool yesOrNo;

        [Tooltip("Event to send.")]
        public FsmEvent sendEvent;

        /// <summary>
        /// Cached once in OnEnter; when it stays null, every check fails and nothing is sent.
        /// </summary>
        private Character character;

        public override void Reset()
        {
            gameObject = null;
            yesOrNo = null;
            sendEvent = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            this.character = go.GetComponent<Character>();

            this.DoCheckNeedMove();
        }

        public override void OnUpdate()
        {
            this.DoCheckNeedMove();
        }

        private void DoCheckNeedMove()
        {
            // MoveDirection == None means standing still, so the test passes when "is moving"
            // equals yesOrNo. With yesOrNo true, Left or Right fires; with yesOrNo false, None
            // fires.
            if (this.character != null && ((this.character.MoveDirection == Character.Direction.None) != this.yesOrNo.Value))
            {
                this.Fsm.Event(this.sendEvent);
                this.Finish();
            }
        }
    }
}
