/*
 * Branches a state once on entry by the Unit component's IsVisible flag, sending visibleEvent or
 * invisibleEvent. It does no per-frame work and does not call Finish itself.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip(" on a Game Object.")]
    public class CheckUnitVisibility : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Unit))]
        [Tooltip("Character to cool down.")]
        public FsmOwnerDefault gameObject;

        [Tooltip("Event to send when visible.")]
        public FsmEvent visibleEvent;

        [Tooltip("Event to send when invisible.")]
        public FsmEvent invisibleEvent;

        public override void Reset()
        {
            gameObject = null;
            visibleEvent = null;
            invisibleEvent = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            // A missing target object, a missing Unit, or a null event for the branch taken each
            // make entry send nothing.
            if (go != null)
            {
                Unit unit = go.GetComponent<Unit>();
                if (unit != null)
                {
                    if (unit.IsVisible)
                    {
                        if (this.visibleEvent != null)
                        {
                            Fsm.Event(this.visibleEvent);
                        }
                    }
                    else
                    {
                        if (this.invisibleEvent != null)
                        {
                            Fsm.Event(this.invisibleEvent);
                        }
                    }
                }
            }
        }
    }
}
