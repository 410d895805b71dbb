// Stand-in for NGUI's UIButton, UIImageButton, UISlider and UIEventListener: the input components
// that react to the OnPress messages a touch sends.
using UnityEngine;

/// <summary>Base of the game's own buttons; it adds nothing that they use.</summary>
public class UIButton : MonoBehaviour
{
}

/// <summary>Shows normalSprite or pressedSprite on its target as the touch goes down and up (no pointer hovers).</summary>
public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;

    void Awake()
    {
        if (target == null)
        {
            target = GetComponentInChildren<UISprite>();
        }
    }

    void OnPress(bool pressed)
    {
        Show(pressed ? pressedSprite : normalSprite);
    }

    // Messages reach disabled components too; a disabled button keeps its sprite.
    void Show(string sprite)
    {
        if (enabled && target != null)
        {
            target.spriteName = sprite;
            target.MakePixelPerfect();
        }
    }
}

/// <summary>A value from 0 to 1; a change sends functionName(value) to eventReceiver.</summary>
public class UISlider : MonoBehaviour
{
    public Transform thumb;
    public GameObject eventReceiver;
    public string functionName;
    float mValue = 1f;

    public float sliderValue
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v != mValue)
            {
                mValue = v;
                if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                {
                    eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}

/// <summary>Hands the OnPress message of its object to the onPress delegate.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void BoolDelegate(GameObject go, bool state);

    public BoolDelegate onPress;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }
}
