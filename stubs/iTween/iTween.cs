// Stand-in for the iTween plug-in: each tween is an iTween component on its target that runs a value, a move
// or a scale over time on the engine's clock and calls back "onupdate" / "oncomplete" by SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutSine, easeInQuad, easeInOutQuint }

    public enum LoopType { none, pingPong }

    private enum Kind { Value, Move, Scale }

    private Kind kind;
    private float from;
    private float to;
    private Vector3 change;      // a move's or a scale's whole change, laid on in steps as the ease grows
    private float time;
    private float elapsed;
    private float eased;
    private EaseType easeType;
    private LoopType loopType;
    private string onUpdate;
    private string onComplete;

    /// <summary>Arguments as key, value, key, value...; keys match in any case ("looptype", "LoopType").</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// <summary>Runs a number from "from" to "to", handing each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, Kind.Value, new Vector3(0, 0, 0), args);
        tween.from = Convert.ToSingle(args["from"]);
        tween.to = Convert.ToSingle(args["to"]);
    }

    /// <summary>Moves the position by "x" (and "y", "z").</summary>
    public static void MoveBy(GameObject target, Hashtable args)
    {
        Vector3 by = new Vector3(Number(args, "x"), Number(args, "y"), Number(args, "z"));
        Launch(target, Kind.Move, by, args);
    }

    /// <summary>Moves the position to "position".</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Vector3 start = target.transform.position;
        Vector3 end = (Vector3)args["position"];
        Launch(target, Kind.Move, new Vector3(end.x - start.x, end.y - start.y, end.z - start.z), args);
    }

    /// <summary>Multiplies the local scale by "amount", axis by axis.</summary>
    public static void ScaleBy(GameObject target, Hashtable args)
    {
        Vector3 start = target.transform.localScale;
        Vector3 amount = (Vector3)args["amount"];
        Vector3 change = new Vector3(start.x * (amount.x - 1), start.y * (amount.y - 1), start.z * (amount.z - 1));
        Launch(target, Kind.Scale, change, args);
    }

    /// <summary>Stops every tween on the target; none of them calls back again.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (tween.enabled)
            {
                tween.enabled = false;
                Destroy(tween);
            }
        }
    }

    private static float Number(Hashtable args, string key)
    {
        return args.Contains(key) ? Convert.ToSingle(args[key]) : 0f;
    }

    private static iTween Launch(GameObject target, Kind kind, Vector3 change, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.change = change;
        if (args.Contains("time"))
        {
            tween.time = Convert.ToSingle(args["time"]);
        }
        else if (args.Contains("speed"))
        {
            float distance = (float)Math.Sqrt(change.x * change.x + change.y * change.y + change.z * change.z);
            tween.time = distance / Convert.ToSingle(args["speed"]);
        }
        else
        {
            tween.time = 1f;
        }
        tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
        tween.loopType = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
        tween.onUpdate = (string)args["onupdate"];
        tween.onComplete = (string)args["oncomplete"];
        return tween;
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        float t = time > 0f ? elapsed / time : 1f;
        bool done = false;
        if (loopType == LoopType.pingPong)
        {
            t = t % 2f;
            if (t > 1f)
            {
                t = 2f - t;
            }
        }
        else if (t >= 1f)
        {
            t = 1f;
            done = true;
        }

        float e = Ease(t);
        if (kind == Kind.Value)
        {
            if (onUpdate != null)
            {
                SendMessage(onUpdate, from + (to - from) * e);
            }
        }
        else
        {
            float step = e - eased;
            Vector3 by = new Vector3(change.x * step, change.y * step, change.z * step);
            Transform target = transform;
            if (kind == Kind.Move)
            {
                Vector3 p = target.position;
                target.position = new Vector3(p.x + by.x, p.y + by.y, p.z + by.z);
            }
            else
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x + by.x, s.y + by.y, s.z + by.z);
            }
        }
        eased = e;

        if (done)
        {
            enabled = false;
            Destroy(this);
            if (onComplete != null)
            {
                SendMessage(onComplete);
            }
        }
    }

    private float Ease(float t)
    {
        switch (easeType)
        {
            case EaseType.easeOutSine:
                return (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeInOutQuint:
                return t < 0.5f ? 16f * t * t * t * t * t : 1f - (float)Math.Pow(2f - 2f * t, 5) / 2f;
            default:
                return t;
        }
    }
}
