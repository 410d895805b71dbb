// Stand-in for the Olleh store plug-in's OllehManager: its static purchase and error events, raised
// from a hidden object that the frame loop updates once the store's answer is due.
using System.Collections.Generic;
using UnityEngine;

public class OllehManager : MonoBehaviour
{
    /// <summary>(tr_id, app_id, di_id) of a paid purchase.</summary>
    public static event System.Action<string, string, string> PurchaseEvent;
    /// <summary>(errorCode, msg) of a purchase that did not go through.</summary>
    public static event System.Action<string, string> ErrorEvent;

    /// <summary>Seconds of real time the store's payment screen takes to answer.</summary>
    const float AnswerDelay = 1f;

    static OllehManager instance;
    List<KeyValuePair<float, System.Action>> pending = new List<KeyValuePair<float, System.Action>>();

    internal static void AnswerPaid(string trId, string appId, string diId)
    {
        Later(delegate { if (PurchaseEvent != null) PurchaseEvent(trId, appId, diId); });
    }

    internal static void AnswerError(string errorCode, string msg)
    {
        Later(delegate { if (ErrorEvent != null) ErrorEvent(errorCode, msg); });
    }

    static void Later(System.Action answer)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("OllehManager");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<OllehManager>();
        }
        instance.pending.Add(new KeyValuePair<float, System.Action>(Time.realtimeSinceStartup + AnswerDelay, answer));
    }

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        List<KeyValuePair<float, System.Action>> waiting = pending;
        pending = new List<KeyValuePair<float, System.Action>>();
        foreach (KeyValuePair<float, System.Action> answer in waiting)
        {
            if (answer.Key <= now)
            {
                answer.Value();
            }
            else
            {
                pending.Add(answer);
            }
        }
    }
}
