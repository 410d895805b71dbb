// Stand-in for PlayMaker's Fsm, FsmState, FsmStateAction and FsmEvent: a small state-machine runtime.
//
// Host API (the graph the PlayMaker editor would save, laid out in code):
//   PlayMakerFSM pm = go.AddComponent<PlayMakerFSM>();
//   pm.Fsm.AddState("Move", new MoveCharacter(), new CheckTarget { meleeAttackEvent = new FsmEvent("MELEE") });
//   pm.Fsm.AddState("Melee", new PlayMeleeAttackAnimation { animName = "Attack", finishEvent = new FsmEvent("DONE") });
//   pm.Fsm.AddTransition("Move", "MELEE", "Melee");
//   pm.Fsm.AddGlobalTransition("GO_TO_HELL", "Dead");          // taken from any state
//   pm.Fsm.StartState = "Move";                                // default: the first state added
//   pm.FsmVariables.GetFsmFloat("summonInterval").Value = 5f;  // a variable is created on its first get
// An action's constructor runs its Reset(), as the editor does when an action is added: set fields after it.
// An action field bound to an FSM variable is that same object: `x.minTime = pm.FsmVariables.GetFsmFloat("t")`.
//
// Runtime: PlayMakerFSM.Start enters StartState; entering a state runs each action's OnEnter in order; each
// Update / FixedUpdate runs OnUpdate / OnFixedUpdate on the state's entered, unfinished actions. When every
// action of the state has finished, the state sends FINISHED (once per entry). An event with a transition from
// the active state (or a global one) runs OnExit on the entered actions and enters the target state; other
// events, events before Start and events raised inside OnExit are ignored. An event raised while the FSM is
// inside one of its own actions waits until that action returns; the state's remaining actions are then
// skipped for that pass and the event is taken. A disabled PlayMakerFSM gets no updates but still takes events.
// A copy made by Instantiate builds its own graph from the original's on first use (see PlayMakerFSM.Fsm).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        public FsmEvent(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class FsmStateAction
    {
        internal bool entered;
        internal bool finished;

        public FsmStateAction()
        {
            Reset();
        }

        public Fsm Fsm { get; internal set; }

        public virtual void Reset()
        {
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnFixedUpdate()
        {
        }

        public virtual void OnExit()
        {
        }

        public void Finish()
        {
            finished = true;
        }

        public void LogWarning(string text)
        {
            Debug.LogWarning(GetType().Name + ": " + text);
        }

        /// <summary>A field-by-field copy whose fields that held one of the original FSM's variables hold its copy.</summary>
        internal FsmStateAction Copy(Dictionary<object, object> variableCopies)
        {
            FsmStateAction copy = (FsmStateAction)MemberwiseClone();
            copy.entered = false;
            copy.finished = false;
            for (System.Type t = GetType(); t != typeof(FsmStateAction); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(this);
                    object mapped;
                    if (value != null && variableCopies.TryGetValue(value, out mapped))
                    {
                        f.SetValue(copy, mapped);
                    }
                }
            }
            return copy;
        }
    }

    public class FsmState
    {
        internal FsmStateAction[] actions;
        internal List<string> events = new List<string>();
        internal List<string> targets = new List<string>();

        internal FsmState(string name, FsmStateAction[] actions)
        {
            Name = name;
            this.actions = actions;
        }

        public string Name { get; private set; }

        internal void AddTransition(string eventName, string target)
        {
            events.Add(eventName);
            targets.Add(target);
        }

        internal string TargetOf(string eventName)
        {
            int i = events.IndexOf(eventName);
            return i < 0 ? null : targets[i];
        }
    }

    public class Fsm
    {
        internal PlayMakerFSM owner;
        internal FsmVariables variables = new FsmVariables();
        private List<FsmState> states = new List<FsmState>();
        private FsmState global = new FsmState("", new FsmStateAction[0]);
        private FsmState activeState;
        private List<string> pending = new List<string>();
        private bool busy;
        private bool finishedSent;

        /// <summary>Name of the state entered on Start; the first state added when not set.</summary>
        public string StartState;

        internal Fsm(PlayMakerFSM owner)
        {
            this.owner = owner;
        }

        public FsmState ActiveState
        {
            get { return activeState; }
        }

        public void AddState(string name, params FsmStateAction[] actions)
        {
            foreach (FsmStateAction action in actions)
            {
                action.Fsm = this;
            }
            states.Add(new FsmState(name, actions));
            if (StartState == null)
            {
                StartState = name;
            }
        }

        public void AddTransition(string fromState, string eventName, string toState)
        {
            FindState(fromState).AddTransition(eventName, FindState(toState).Name);
        }

        public void AddGlobalTransition(string eventName, string toState)
        {
            global.AddTransition(eventName, FindState(toState).Name);
        }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null || (object)ownerDefault.GameObject == null)
            {
                return owner.gameObject;
            }
            return ownerDefault.GameObject;
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null)
            {
                SendEvent(fsmEvent.Name);
            }
        }

        internal void SendEvent(string eventName)
        {
            if (TargetOf(eventName) != null)
            {
                pending.Add(eventName);
                Run(null);
            }
        }

        internal void Start()
        {
            if (states.Count > 0)
            {
                Run(delegate { Enter(FindState(StartState)); });
            }
        }

        internal void Update(bool fixedStep)
        {
            if (activeState != null)
            {
                Run(delegate { Tick(fixedStep); });
            }
        }

        private FsmState FindState(string name)
        {
            foreach (FsmState state in states)
            {
                if (state.Name == name)
                {
                    return state;
                }
            }
            throw new System.ArgumentException("No FSM state named " + name);
        }

        private FsmState TargetOf(string eventName)
        {
            if (activeState == null)
            {
                return null;
            }
            string target = activeState.TargetOf(eventName) ?? global.TargetOf(eventName);
            return target == null ? null : FindState(target);
        }

        /// <summary>The same graph for another owner: copies of the actions and variables, nothing entered.</summary>
        internal Fsm CopyFor(PlayMakerFSM newOwner)
        {
            Fsm copy = new Fsm(newOwner);
            Dictionary<object, object> variableCopies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            copy.variables = variables.Copy(variableCopies);
            foreach (FsmState state in states)
            {
                FsmStateAction[] actions = new FsmStateAction[state.actions.Length];
                for (int i = 0; i < actions.Length; i++)
                {
                    actions[i] = state.actions[i].Copy(variableCopies);
                }
                copy.AddState(state.Name, actions);
                copy.states[copy.states.Count - 1].events.AddRange(state.events);
                copy.states[copy.states.Count - 1].targets.AddRange(state.targets);
            }
            copy.global.events.AddRange(global.events);
            copy.global.targets.AddRange(global.targets);
            copy.StartState = StartState;
            return copy;
        }

        /// <summary>Runs first (if any), then takes the waiting events and FINISHED until none is left.</summary>
        private void Run(System.Action first)
        {
            if (busy)
            {
                return;
            }
            busy = true;
            try
            {
                if (first != null)
                {
                    first();
                }
                while (true)
                {
                    if (pending.Count > 0)
                    {
                        FsmState target = TargetOf(pending[0]);
                        pending.RemoveAt(0);
                        if (target != null)
                        {
                            Exit();
                            Enter(target);
                        }
                    }
                    else if (activeState != null && !finishedSent && AllFinished())
                    {
                        finishedSent = true;
                        pending.Add("FINISHED");
                    }
                    else
                    {
                        break;
                    }
                }
            }
            finally
            {
                busy = false;
            }
        }

        private void Tick(bool fixedStep)
        {
            foreach (FsmStateAction action in activeState.actions)
            {
                if (action.entered && !action.finished)
                {
                    if (fixedStep)
                    {
                        action.OnFixedUpdate();
                    }
                    else
                    {
                        action.OnUpdate();
                    }
                }
                if (pending.Count > 0)
                {
                    return;
                }
            }
        }

        private void Enter(FsmState state)
        {
            activeState = state;
            finishedSent = false;
            foreach (FsmStateAction action in state.actions)
            {
                action.finished = false;
            }
            int waiting = pending.Count;
            foreach (FsmStateAction action in state.actions)
            {
                action.entered = true;
                action.OnEnter();
                if (pending.Count > waiting)
                {
                    return;
                }
            }
        }

        private void Exit()
        {
            FsmState state = activeState;
            activeState = null;
            foreach (FsmStateAction action in state.actions)
            {
                if (action.entered)
                {
                    action.entered = false;
                    action.OnExit();
                }
            }
        }

        private bool AllFinished()
        {
            foreach (FsmStateAction action in activeState.actions)
            {
                if (!action.finished)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
