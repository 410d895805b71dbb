// Stand-in for NGUI's NGUITools helpers and its BetterList: the few the game calls.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    /// <summary>Volume of the interface's own sounds (none play here).</summary>
    public static float soundVolume = 1f;

    /// <summary>A copy of prefab placed under parent, at its origin, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    /// <summary>The first T on go or on one of its parents, or null.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}

/// <summary>NGUI's list of geometry; a plain List here.</summary>
public class BetterList<T> : List<T>
{
}
