/*
 * On entry switches the owner's sprite animation to "Idle" unless its "Die" animation is playing.
 * It runs once and does not finish itself.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip(" on a Game Object.")]
    public class Defeat : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Character))]
        public FsmOwnerDefault gameObject;

        public override void Reset()
        {
            this.gameObject = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            if (go != null)
            {
                exSpriteAnimation exSpriteAnimation = go.GetComponent<exSpriteAnimation>();
                if (exSpriteAnimation != null)
                {
                    // A running "Die" clip is left alone. With no exSpriteAnimation on the target,
                    // nothing happens.
                    if (!exSpriteAnimation.IsPlaying("Die"))
                    {
                        exSpriteAnimation.Play("Idle");
                    }
                }
            }
        }
    }
}
