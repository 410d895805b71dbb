// Stand-in for the engine's assets: TextAsset, Texture/Texture2D, Material, Shader, AudioClip (no rendering, no sound).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
        }
    }

    public class Texture : Object
    {
    }

    /// <summary>An image; nothing is drawn, so it holds no pixels.</summary>
    public class Texture2D : Texture
    {
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            name = source.name;
        }
    }

    /// <summary>A sound; a blank placeholder clip lasts no time.</summary>
    public class AudioClip : Object
    {
        public float length;
    }
}
