/*
 * Waits a random time between minTime and maxTime, chosen once on entry, then sends sendEvent from
 * OnUpdate when the countdown reaches zero.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip("Just go to hell.")]
    public class CountdownAction : FsmStateAction
    {
        [HasFloatSlider(0.0F, 10.0F)]
        public FsmFloat minTime;

        [HasFloatSlider(0.0F, 10.0F)]
        public FsmFloat maxTime;

        [RequiredField]
        public FsmEvent sendEvent;

        private float remainingTime;

        public override void Reset()
        {
            this.minTime = 0.0F;
            this.maxTime = 0.0F;
            this.sendEvent = null;
            this.remainingTime = 0.0F;
        }

        public override void OnEnter()
        {
            // An inverted range (min above max) finishes at once, so no countdown runs and no
            // event is sent.
            if (this.minTime.Value > this.maxTime.Value)
            {
                this.Finish();
                return;
            }

            // Example: min 1 and max 3 give a value in [1, 3]. The defaults 0 and 0 give 0, so the
            // first update takes it to -deltaTime and fires.
            remainingTime = Random.Range(this.minTime.Value, this.maxTime.Value);
        }

        public override void OnUpdate()
        {
            this.remainingTime -= Time.deltaTime;

            if (this.remainingTime <= 0.0F)
            {
                if (this.sendEvent != null)
                {
                    this.Fsm.Event(this.sendEvent);
                }
            }
        }
    }
}
