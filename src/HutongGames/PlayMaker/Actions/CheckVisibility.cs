/*
 * Like CheckUnitVisibility, but reads the target's Renderer instead of a Unit. On entry it sends
 * visibleEvent when the renderer is enabled and invisibleEvent when it is disabled, once, with no
 * update callbacks.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip(" on a Game Object.")]
    public class CheckVisibility : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Character))]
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

            // Only the enabled flag is read, not whether any camera sees the object. An object
            // without a Renderer sends neither event.
            if (go != null && go.renderer != null)
            {
                if (go.renderer.enabled)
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
