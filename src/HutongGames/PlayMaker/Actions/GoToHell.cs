/*
 * On entry calls GoToHell on the owner's Unit once; nothing runs per frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip("Just go to hell.")]
    public class GoToHell : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Unit))]
        [Tooltip("Character going to hell.")]
        public FsmOwnerDefault gameObject;

        public override void Reset()
        {
            gameObject = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            // Neither the target nor its Unit is null-checked before the call.
            Unit unit = go.GetComponent<Unit>();

            unit.GoToHell();
        }
    }
}
