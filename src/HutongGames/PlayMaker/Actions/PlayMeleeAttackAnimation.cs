/*
 * Plays the melee attack sprite clip that matches the character's current combo step and turns its
 * playback into FSM events. OnEnter resolves the clip from animName plus MeleeAttack.currentCombo
 * and starts it. OnUpdate watches the clip's time for completion or loop wraps, and OnExit can
 * stop it. The resolved clip is kept in anim between calls; if any lookup fails, the action
 * finishes without playing.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Animation)]
    [Tooltip("Plays an Sprite Animation on a Game Object.")]
    public class PlayMeleeAttackAnimation : FsmStateAction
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

        private int combo = 0;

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

            // The combo index comes from MeleeAttack, so the owner needs that component as well as
            // exSpriteAnimation, which is the only one the attribute checks.
            MeleeAttack meleeAttack = go.GetComponent<MeleeAttack>();
            if (meleeAttack == null)
            {
                base.LogWarning("Missing melee attack component!");
                this.Finish();
                return;
            }

            // The two-digit suffix picks the clip: animName "Attack" with currentCombo 2 looks up
            // "Attack02", and 12 gives "Attack12". The warning below prints only the base name,
            // not the suffixed one.
            this.anim = exSpriteAnimation.GetAnimation(this.animName.Value + meleeAttack.currentCombo.ToString("00"));
            if (this.anim == null)
            {
                base.LogWarning("Missing animation: " + this.animName.Value);
                this.Finish();
                return;
            }

            // Plays by the resolved clip's name, which StopAnimation compares against later.
            exSpriteAnimation.Play(this.anim.name);

            // Baseline for loop detection, taken right after Play so the first OnUpdate compares
            // against the starting time.
            this.prevAnimTime = this.anim.time;
        }

        public override void OnUpdate()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);
            if ((go == null) || (anim == null))
            {
                return;
            }

            // Completion is detected only for ClampForever, where time keeps growing past length.
            // While the action is still active, finishEvent is sent on each update that sees time
            // beyond length.
            if (this.anim.wrapMode == WrapMode.ClampForever && this.anim.time > this.anim.length)
            {
                if (this.finishEvent == null)
                {
                    // animation finished, no more events, so we are finished
                    this.Finish();
                }
                else
                {
                    this.Fsm.Event(this.finishEvent);
                }
            }

            // Sends loopEvent once on each frame the time passes another multiple of length.
            if (this.anim.wrapMode != WrapMode.ClampForever && Mathf.Floor(this.anim.time / this.anim.length) > Mathf.Floor(this.prevAnimTime / this.anim.length))
            {
                // Example: length 0.5, previous time 0.45 and current time 0.55 give floors 0 and
                // 1, so one loopEvent is sent. A jump across several lengths in one frame still
                // sends only one.
                this.Fsm.Event(this.loopEvent);
            }
            this.prevAnimTime = this.anim.time;
        }

        public override void OnExit()
        {
            // With stopOnExit false, the clip keeps playing after the state is left.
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
                // Stops the combo-suffixed clip that was played.
                if (exSpriteAnimation != null && this.anim != null && exSpriteAnimation.IsPlaying(this.anim.name))
                {
                    exSpriteAnimation.Stop();
                }
            }
        }
    }
}
