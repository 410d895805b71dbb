// Stand-in for 2D Toolkit's sprites, sprite collection and static batcher: they keep their sprite id and colour; no rendering.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprite names of a collection; a sprite id is an index into it. With no art here, a name asked for
/// that the host did not list gets the next id, so every id still names its sprite.
/// </summary>
[System.Serializable]
public class tk2dSpriteCollectionData
{
    public List<string> spriteNames = new List<string>();

    public int GetSpriteIdByName(string name)
    {
        int id = spriteNames.IndexOf(name);
        if (id < 0)
        {
            spriteNames.Add(name);
            id = spriteNames.Count - 1;
        }
        return id;
    }
}

public class tk2dSprite : MonoBehaviour
{
    public tk2dSpriteCollectionData collection = new tk2dSpriteCollectionData();
    public int spriteId;
    public Color color = Color.white;

    public int GetSpriteIdByName(string name)
    {
        return collection.GetSpriteIdByName(name);
    }
}

/// <summary>An animated tk2d sprite; the game only shows and hides its object.</summary>
public class tk2dAnimatedSprite : tk2dSprite
{
}

/// <summary>A batch of static tk2d sprites; the game only shows and hides its object.</summary>
public class tk2dStaticSpriteBatcher : MonoBehaviour
{
}
