// Stand-in for NGUI's UITweener and its TweenPosition, TweenScale, TweenAlpha and TweenColor: a
// value runs from `from` to `to` over `duration` seconds after `delay`, one step per Update.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseInOut,
    }

    public enum Style
    {
        Once,
        PingPong,
    }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float duration = 1f;
    public float delay;
    /// <summary>When a tween of style Once ends, callWhenFinished is sent to eventReceiver.</summary>
    public GameObject eventReceiver;
    public string callWhenFinished;

    float mTime;            // seconds since the start or the last Reset
    float mLastReal;        // the real time of the previous step

    public Transform cachedTransform
    {
        get { return transform; }
    }

    /// <summary>Starts the tween again from its beginning, delay included.</summary>
    public void Reset()
    {
        mTime = 0f;
    }

    void OnEnable()
    {
        mLastReal = Time.realtimeSinceStartup;
    }

    // Tweens run on real time, as the interface keeps moving while the game is paused.
    void Update()
    {
        float now = Time.realtimeSinceStartup;
        mTime += now - mLastReal;
        mLastReal = now;
        if (mTime < delay)
        {
            return;
        }

        float f = duration > 0f ? (mTime - delay) / duration : 1f;
        if (style == Style.Once && f >= 1f)
        {
            OnUpdate(1f);
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
            return;
        }
        if (style == Style.PingPong)
        {
            f %= 2f;
            if (f > 1f)
            {
                f = 2f - f;
            }
        }
        OnUpdate(Ease(f));
    }

    float Ease(float f)
    {
        if (method == Method.EaseInOut)
        {
            return f - (float)(Math.Sin(f * Math.PI * 2.0) / (Math.PI * 2.0));
        }
        return f;
    }

    /// <summary>Applies the value at factor f (0 = from, 1 = to).</summary>
    protected abstract void OnUpdate(float f);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float f)
    {
        cachedTransform.localPosition = Vector3.Lerp(from, to, f);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float f)
    {
        cachedTransform.localScale = Vector3.Lerp(from, to, f);
    }
}

/// <summary>Fades the widget on its object.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float f)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = Mathf.Lerp(from, to, f);
        }
    }
}

/// <summary>Tints the widget on its object.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float f)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.color = Color.Lerp(from, to, f);
        }
    }
}
