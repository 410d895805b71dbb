/*
 * Plays an exSpriteAnimation clip named exactly by animName and reports its end or loop wraps as
 * FSM events. OnEnter resolves and starts the clip and keeps it in anim. OnUpdate compares the
 * clip's time with the previous frame's time, and OnExit can stop the clip.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Animation)]
    [Tooltip("Plays an Sprite Animation on a Game Object.")]
    public class PlaySpriteAnimation : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(exSpriteAnimation))]
        [Tooltip("Game Object to play the animation on.")]
        public FsmOwnerDefault gameObject;

        [Tooltip("The name of the animation to play.")]
        public FsmString animName;

        [Tooltip("Event to send when the animation is finished playing. NOTE: Not sent with Loop or PingPong wrap modes!")]
        public FsmEvent finishEvent;

        [Tooltip("Event to send when the animation loops. If you want to send this event to another FSM use Set Event Target. NOTE: This event is only sent with Loop and PingPong wrap modes.")]
        public FsmEvent loopEvent;

        [Tooltip("Stop playing the animation when this state is exited.")]
        public bool stopOnExit;

        private exSpriteAnimState anim;

        private float prevAnimTime;

        public override void Reset()
        {
            this.gameObject = null;
            this.animName = null;
            this.finishEvent = null;
            this.loopEvent = null;
            this.stopOnExit = false;
        }

        public override void OnEnter()
        {
            this.DoPlayAnimation();
        }

        private void DoPlayAnimation()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);
            if (go == null || string.IsNullOrEmpty(this.animName.Value))
            {
                this.Finish();
                return;
            }

            if (string.IsNullOrEmpty(this.animName.Value))
            {
                base.LogWarning("Missing animName!");
                this.Finish();
                return;
            }

            exSpriteAnimation exSpriteAnimation = go.GetComponent<exSpriteAnimation>();
            if (exSpriteAnimation == null)
            {
                base.LogWarning("Missing animation component!");
                this.Finish();
                return;
            }

            // No suffix is added here, unlike the melee and ranged variants, so animName must
            // match the clip's name exactly.
            this.anim = exSpriteAnimation.GetAnimation(this.animName.Value);
            if (this.anim == null)
            {
                base.LogWarning("Missing animation: " + this.animName.Value);
                this.Finish();
                return;
            }

            exSpriteAnimation.Play(this.animName.Value);

            // Baseline for the loop test, taken after Play so the first update measures from the
            // starting time.
            this.prevAnimTime = this.anim.time;
        }

        public override void OnUpdate()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);
            if ((go == null) || (anim == null))
            {
                return;
            }

            // ClampForever is the only mode counted as finished. Once time exceeds length, each
            // update while still active sends finishEvent; with no finishEvent set, the action
            // finishes instead.
            if (this.anim.wrapMode == WrapMode.ClampForever &&
                this.anim.time > this.anim.length)
            {	// animation finished, no more events, so we are finished
                if (this.finishEvent == null)
                {
                    this.Finish();
                }
                else
                {
                    this.Fsm.Event(this.finishEvent);
                }
            }

            // loopEvent is sent once each time the play time passes another multiple of length.
            if (this.anim.wrapMode != WrapMode.ClampForever && 
                Mathf.Floor(this.anim.time / this.anim.length) > Mathf.Floor(this.prevAnimTime / this.anim.length))
            {
                // Example: length 0.4, previous time 0.35 and current time 0.45 give floors 0 and
                // 1, so one loopEvent is sent.
                this.Fsm.Event(this.loopEvent);
            }
            this.prevAnimTime = this.anim.time;
        }

        public override void OnExit()
        {
            if (this.stopOnExit)
            {
                this.StopAnimation();
            }
        }

        private void StopAnimation()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            if (go != null)
            {
                exSpriteAnimation exSpriteAnimation = go.GetComponent<exSpriteAnimation>();
                // IsPlaying is checked by animName, the same name passed to Play, so a different
                // clip started by other code is not stopped.
                if (exSpriteAnimation != null && exSpriteAnimation.IsPlaying(this.animName.Value))
                {
                    exSpriteAnimation.Stop();
                }
            }
        }
    }
}
