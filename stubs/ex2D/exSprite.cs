// Stand-in for ex2D's sprite, atlas and sprite font: they keep their sprite, offset, scale, colours and text; no rendering.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprite names of an atlas; a sprite index is a position in it. With no art here, a name asked for
/// that the host did not list gets the next index, so every index still names its sprite.
/// </summary>
[System.Serializable]
public class exAtlas
{
    public List<string> names = new List<string>();

    public int GetIndexByName(string name)
    {
        int index = names.IndexOf(name);
        if (index < 0)
        {
            names.Add(name);
            index = names.Count - 1;
        }
        return index;
    }
}

public class exSprite : MonoBehaviour
{
    public exAtlas atlas = new exAtlas();
    public int index;
    public Vector2 offset = new Vector2(0, 0);
    public Vector2 scale = new Vector2(1, 1);
    public Color color = Color.white;

    public void SetSprite(exAtlas atlas, int index)
    {
        this.atlas = atlas;
        this.index = index;
    }
}

public class exSpriteFont : MonoBehaviour
{
    public string text = "";
    public Color topColor = Color.white;
    public Color botColor = Color.white;
}
