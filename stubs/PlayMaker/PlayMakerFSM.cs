// Stand-in for PlayMaker's PlayMakerFSM component: holds one Fsm graph and runs it on the engine's
// Start, Update and FixedUpdate (see Fsm.cs for the host API and the rules).
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    // Instantiate copies value-type fields as they are and gives other plain objects the new instance's own value,
    // so this struct carries the original's graph to a copy, which then makes its own from it on first use.
    private struct Graph
    {
        public Fsm fsm;
    }

    private Graph graph;

    public Fsm Fsm
    {
        get
        {
            if (graph.fsm == null)
            {
                graph.fsm = new Fsm(this);
            }
            else if (!ReferenceEquals(graph.fsm.owner, this))
            {
                graph.fsm = graph.fsm.CopyFor(this);
            }
            return graph.fsm;
        }
    }

    public FsmVariables FsmVariables
    {
        get { return Fsm.variables; }
    }

    /// <summary>The active state's name; "" before Start.</summary>
    public string ActiveStateName
    {
        get { return Fsm.ActiveState == null ? "" : Fsm.ActiveState.Name; }
    }

    public void SendEvent(string eventName)
    {
        Fsm.SendEvent(eventName);
    }

    /// <summary>Sends the event to every PlayMakerFSM on an active object in the scene.</summary>
    public static void BroadcastEvent(string eventName)
    {
        foreach (Object found in FindObjectsOfType(typeof(PlayMakerFSM)))
        {
            ((PlayMakerFSM)found).SendEvent(eventName);
        }
    }

    void Start()
    {
        Fsm.Start();
    }

    void Update()
    {
        Fsm.Update(false);
    }

    void FixedUpdate()
    {
        Fsm.Update(true);
    }
}
