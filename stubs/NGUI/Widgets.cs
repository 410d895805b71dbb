// Stand-in for NGUI's widgets (UIWidget, UISprite, UIFilledSprite, UISlicedSprite, UITexture, UILabel)
// and UIFont: each keeps the state the game sets on it; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        Left,
        Center,
    }

    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
    public int depth;

    public float alpha
    {
        set { color.a = value; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    /// <summary>Sizes the widget to its art; there is no art here.</summary>
    public virtual void MakePixelPerfect()
    {
    }

    /// <summary>Fills the widget's geometry; a plain widget has none.</summary>
    public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
    }
}

public class UISprite : UIWidget
{
    public string spriteName;

    /// <summary>The sprite's corners in its atlas texture (the whole texture here).</summary>
    protected Rect mOuterUV = new Rect(0f, 0f, 1f, 1f);
}

public class UIFilledSprite : UISprite
{
    float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UISlicedSprite : UISprite
{
}

public class UITexture : UIWidget
{
    public Material material;
}

public class UILabel : UIWidget
{
    public string text = "";
    public int lineWidth;
    public UIFont font;
}

public class UIFont : MonoBehaviour
{
}
