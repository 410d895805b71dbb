// Stand-in for the engine's plain enums that the game and the plug-in stand-ins name, and LayerMask's layer names.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    /// <summary>How an animation ends: ClampForever keeps its time running past its length.</summary>
    public enum WrapMode
    {
        Default = 0,
        Loop = 2,
        ClampForever = 8
    }

    /// <summary>The project's layer names: the engine's built-in ones and the two the game names
    /// (numbered after 10 and 11, which the game sets by number for the two sides' shots).</summary>
    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", null, null, null,
            null, null, null, null, "Enemy Sight", "Enemy Body" };

        /// <summary>The layer's number, or -1 for a name the project does not define.</summary>
        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(names, layerName);
        }
    }
}
