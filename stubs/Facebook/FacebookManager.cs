// Stand-in for the Facebook plug-in's FacebookManager: its static events, raised on a later frame as a
// device's answers arrive, from a hidden object that the frame loop updates.
using System.Collections.Generic;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
    public static event System.Action sessionOpenedEvent;
    public static event System.Action<string> loginFailedEvent;
    public static event System.Action<object> graphRequestCompletedEvent;
    public static event System.Action<string> graphRequestFailedEvent;

    static FacebookManager instance;
    List<System.Action> pending = new List<System.Action>();

    /// <summary>Runs the answer in the next frame's Update, as a device's callback would arrive.</summary>
    internal static void Later(System.Action answer)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("FacebookManager");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<FacebookManager>();
        }
        instance.pending.Add(answer);
    }

    internal static void DropPending()
    {
        if (instance != null)
        {
            instance.pending.Clear();
        }
    }

    void Update()
    {
        List<System.Action> due = new List<System.Action>(pending);
        pending.Clear();
        foreach (System.Action answer in due)
        {
            answer();
        }
    }

    internal static void AnswerLogin()
    {
        string error = FacebookHost.Login();
        if (error == null)
        {
            if (sessionOpenedEvent != null) sessionOpenedEvent();
        }
        else
        {
            if (loginFailedEvent != null) loginFailedEvent(error);
        }
    }

    internal static void AnswerGraph(string path)
    {
        object result;
        string error = FacebookHost.Graph(path, out result);
        if (error == null)
        {
            if (graphRequestCompletedEvent != null) graphRequestCompletedEvent(result);
        }
        else
        {
            if (graphRequestFailedEvent != null) graphRequestFailedEvent(error);
        }
    }
}
