/*
 * Picks the next combat step for a unit by polling its optional HealingSpell, PowerAttack,
 * MeleeAttack, RangedAttack and IdleAction components, which are cached once in OnEnter.
 * DoCheckTarget walks them in a fixed priority: healing, then power attack, then melee or ranged.
 * It sends the first matching event and finishes, and otherwise falls back to noTargetsEvent or
 * cooldownEvent. The game mode decides whether the first check runs on entry, and OnFixedUpdate
 * repeats the check every fixed step until the action finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Logic)]
    [Tooltip("Check if a character can attack and send an event.")]
    public class CheckTarget : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(Character))]
        [Tooltip("Character to check.")]
        public FsmOwnerDefault gameObject;

        [Tooltip("Event to send when no targets.")]
        public FsmEvent noTargetsEvent;

        [Tooltip("Event to send when needs cooldown.")]
        public FsmEvent cooldownEvent;

        [Tooltip("Event to send when needs healing.")]
        public FsmEvent healingEvent;

        [Tooltip("Event to send when needs melee attack.")]
        public FsmEvent meleeAttackEvent;

        [Tooltip("Event to send when needs power attack.")]
        public FsmEvent powerAttackEvent;

        [Tooltip("Event to send when needs ranged attack.")]
        public FsmEvent rangedAttackEvent;

        /// <summary>
        /// Each of these may be null when the owner lacks that component. Every use below tests for
        /// null first, so any subset of attack types works.
        /// </summary>
        private HealingSpell healingSpell;

        private MeleeAttack meleeAttack;

        private PowerAttack powerAttack;

        private RangedAttack rangedAttack;

        private IdleAction idleAction;

        public override void Reset()
        {
            this.gameObject = null;
            this.noTargetsEvent = null;
            this.cooldownEvent = null;
            this.meleeAttackEvent = null;
            this.powerAttackEvent = null;
            this.rangedAttackEvent = null;
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

            this.healingSpell = go.GetComponent<HealingSpell>();
            this.meleeAttack = go.GetComponent<MeleeAttack>();
            this.powerAttack = go.GetComponent<PowerAttack>();
            this.rangedAttack = go.GetComponent<RangedAttack>();
            this.idleAction = go.GetComponent<IdleAction>();

			// Offline modes (no profile manager, PVE, FakePVP) check right away. In networked
			// play the host checks only from the fixed update, and clients finish here without
			// targeting.
			if (Manager.UserProfileManager == null ||
                Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVE ||
                Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP)
            {
                this.DoCheckTarget();
            }
            else if (!Manager.PhotonNetworkManager.IsHost())
            {
                // Finishing here also ends the fixed-step callbacks for this action, so on these
                // clients DoCheckTarget never runs and no event is sent.
                this.Finish();
                // No force checking or targeting
            }
        }

        /// <summary>
        /// Repeats the check each fixed step until a branch calls Finish. For a networked host this
        /// is where the first check happens.
        /// </summary>
        public override void OnFixedUpdate()
        {
            this.DoCheckTarget();
        }

        private void DoCheckTarget()
        {
            // Starts true and is cleared by any component that has something pending but cannot
            // act yet (cooling down or being watched). Clearing it turns the fallback from
            // noTargetsEvent into cooldownEvent.
            bool noTargets = true;

            // Check healing first
            if (this.healingSpell != null)
            {
                // A target that is needed and ready sends healingEvent and stops. Needed but not
                // ready, or not needed but being watched, only marks that something is pending.
                if (this.healingSpell.HasTarget)
                {
                    if (this.healingSpell.NeedToUse)
                    {
                        if (this.healingSpell.CanAttack)
                        {   // Healing first
                            this.Fsm.Event(this.healingEvent);
                            this.Finish();
                            return;
                        }
                        else
                        {   // Waiting for cooling down
                            noTargets = false;
                        }
                    }
                    else if (this.healingSpell.IsBeingWatched)
                    {   // Waiting for attack
                        noTargets = false;
                    }
                }
                // Check watching
                else if (this.healingSpell.IsBeingWatched)
                {
                    noTargets = false;
                }
            }

            // Power attack
            if (this.powerAttack != null && this.powerAttack.HasTarget && this.powerAttack.NeedToUse)
            {
                this.Fsm.Event(this.powerAttackEvent);
                this.Finish();
                return;
            }

            // Melee attack
            if (this.meleeAttack != null && this.meleeAttack.HasTarget)
            {
                if (this.meleeAttack.CanAttack)
                {
                    // With no meleeAttackEvent the method still returns without finishing. This
                    // skips the idle and fallback steps, and the check runs again next fixed step.
                    if (this.meleeAttackEvent != null)
                    {
                        this.Fsm.Event(this.meleeAttackEvent);
                        this.Finish();
                    }
                    return;
                }
                else
                {   // Waiting for cooling down
                    noTargets = false;
                }
            }
            // Ranged attack
            else if (this.rangedAttack != null && this.rangedAttack.HasTarget)
            {
                if (this.rangedAttack.CanAttack)
                {
                    // As with melee, a missing rangedAttackEvent returns unfinished and the check
                    // repeats.
                    if (this.rangedAttackEvent != null)
                    {
                        this.Fsm.Event(this.rangedAttackEvent);
                        this.Finish();
                    }
                    return;
                }
                else
                {   // Waiting for cooling down
                    noTargets = false;
                }
            }
        
            // Idle action has higher priority when idle
            if (this.idleAction != null && this.idleAction.HasTarget)
            {
                noTargets = false;
            }

            // Example: healing has no target and is not watched, and melee has a target but
            // CanAttack is false. noTargets becomes false and cooldownEvent is sent. If the chosen
            // event is null, nothing is sent and polling continues.
            if (noTargets)
            {
                if (this.noTargetsEvent != null)
                {
                    this.Fsm.Event(this.noTargetsEvent);
                    this.Finish();
                }
            }
            else if (this.cooldownEvent != null)
            {
                this.Fsm.Event(this.cooldownEvent);
                this.Finish();
            }
        }
    }
}
