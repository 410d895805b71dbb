// Stand-in for ex2D's sprite animation: plays the clips the host lays out on the engine's time, with their events.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A clip as the host lays it out: its name, wrap mode, the time each frame ends (so the last one is its
/// length) and the events that call a method on the object when the play time reaches them.
/// e.g. <c>new exSpriteAnimClip("Attack00", 6, 0.1f, WrapMode.ClampForever).AddEvent(0.3f, "DoMeleeDamage")</c>
/// </summary>
[System.Serializable]
public class exSpriteAnimClip
{
    [System.Serializable]
    public class EventInfo
    {
        public float time;
        public string methodName;
        public object param;    // null: the method is called without a value
    }

    public string name;
    public WrapMode wrapMode;
    public List<float> frameTimes = new List<float>();
    public List<EventInfo> eventInfos = new List<EventInfo>();

    public exSpriteAnimClip(string name, int frames, float frameTime, WrapMode wrapMode)
    {
        this.name = name;
        this.wrapMode = wrapMode;
        for (int i = 1; i <= frames; i++)
        {
            frameTimes.Add(i * frameTime);
        }
    }

    public float length
    {
        get { return frameTimes.Count > 0 ? frameTimes[frameTimes.Count - 1] : 0f; }
    }

    public exSpriteAnimClip AddEvent(float time, string methodName, object param = null)
    {
        EventInfo info = new EventInfo();
        info.time = time;
        info.methodName = methodName;
        info.param = param;
        eventInfos.Add(info);
        return this;
    }
}

/// <summary>
/// One clip on one object. time counts the seconds since it was played, on the engine's time; length is
/// the clip's length at this speed, so a clip has run out once time passes length.
/// </summary>
public class exSpriteAnimState
{
    public string name;
    public exSpriteAnimClip clip;
    public WrapMode wrapMode;
    public List<float> frameTimes;
    public float speed = 1f;
    public float time;

    public exSpriteAnimState(exSpriteAnimClip clip)
    {
        this.clip = clip;
        name = clip.name;
        wrapMode = clip.wrapMode;
        frameTimes = clip.frameTimes;
    }

    public float length
    {
        get { return clip.length / speed; }
    }
}

/// <summary>
/// Plays one clip at a time. A clip in Loop mode repeats and one in ClampForever holds its last
/// frame, both still playing while time grows past length; any other stops playing once time passes length.
/// </summary>
public class exSpriteAnimation : MonoBehaviour
{
    public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
    public exSpriteAnimClip defaultAnimation;   // played from Awake

    [System.NonSerialized] private Dictionary<string, exSpriteAnimState> states;
    [System.NonSerialized] private exSpriteAnimState current;
    [System.NonSerialized] private bool playing;
    [System.NonSerialized] private bool paused;

    private void Awake()
    {
        if (defaultAnimation != null)
        {
            Play(defaultAnimation.name);
        }
    }

    /// <summary>The state of the named clip, or null when there is none.</summary>
    public exSpriteAnimState GetAnimation(string name)
    {
        if (states == null)
        {
            states = new Dictionary<string, exSpriteAnimState>();
            foreach (exSpriteAnimClip clip in animations)
            {
                states[clip.name] = new exSpriteAnimState(clip);
            }
            if (defaultAnimation != null && !states.ContainsKey(defaultAnimation.name))
            {
                states[defaultAnimation.name] = new exSpriteAnimState(defaultAnimation);
            }
        }
        exSpriteAnimState state = null;
        if (name != null)
        {
            states.TryGetValue(name, out state);
        }
        return state;
    }

    public exSpriteAnimState GetCurrentAnimation()
    {
        return current;
    }

    public bool IsPlaying(string name)
    {
        return playing && current.name == name;
    }

    public void Play(string name)
    {
        Play(name, 0);
    }

    /// <summary>Plays the named clip from the start of the given frame; nothing when there is no such clip.</summary>
    public void Play(string name, int frame)
    {
        exSpriteAnimState state = GetAnimation(name);
        if (state == null)
        {
            return;
        }
        current = state;
        state.time = frame > 0 ? state.frameTimes[frame - 1] / state.speed : 0f;
        playing = true;
    }

    public void Stop()
    {
        if (current != null)
        {
            current.time = 0f;
        }
        current = null;
        playing = false;
    }

    public void Pause()
    {
        paused = true;
    }

    public void Resume()
    {
        paused = false;
    }

    private void Update()
    {
        if (!playing || paused)
        {
            return;
        }
        exSpriteAnimState state = current;
        float from = state.time;
        state.time += Time.deltaTime;
        bool repeats = state.wrapMode == WrapMode.Loop;
        float length = state.length;

        // Each event whose time (in every round, for a repeating clip) falls in [from, time) is sent.
        foreach (exSpriteAnimClip.EventInfo info in state.clip.eventInfos)
        {
            float at = info.time / state.speed;
            if (repeats && length > 0f)
            {
                at += (float)System.Math.Floor(from / length) * length;
            }
            for (; at < state.time; at += length)
            {
                if (at >= from)
                {
                    if (info.param == null)
                    {
                        SendMessage(info.methodName);
                    }
                    else
                    {
                        SendMessage(info.methodName, info.param);
                    }
                    if (current != state)
                    {
                        return;
                    }
                }
                if (!repeats || length <= 0f)
                {
                    break;
                }
            }
        }

        if (!repeats && state.wrapMode != WrapMode.ClampForever && state.time > length)
        {
            playing = false;
        }
    }
}
