// Stand-in for the engine's assets: TextAsset, Texture/Texture2D, Material, Shader, AudioClip (no rendering, no sound).
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        TextAsset() : this(new byte[0])
        {
        }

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

    /// <summary>An RGB image in memory; the screen it reads from is blank (black), as nothing is drawn.</summary>
    public class Texture2D : Texture
    {
        readonly int w;
        readonly int h;
        readonly byte[] rgb;

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
            rgb = new byte[width * height * 3];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = 0; y < (int)source.height && destY + y < h; y++)
            {
                for (int x = 0; x < (int)source.width && destX + x < w; x++)
                {
                    int i = ((destY + y) * w + destX + x) * 3;
                    rgb[i] = rgb[i + 1] = rgb[i + 2] = 0;
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            PutInt(header, 0, w);
            PutInt(header, 4, h);
            header[8] = 8;      // bits per channel
            header[9] = 2;      // RGB
            Chunk(png, "IHDR", header);
            MemoryStream raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)    // PNG rows go top down, texture rows bottom up
            {
                raw.WriteByte(0);
                raw.Write(rgb, y * w * 3, w * 3);
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.WriteTo(z);
            }
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutInt(byte[] buffer, int at, int value)
        {
            buffer[at] = (byte)(value >> 24);
            buffer[at + 1] = (byte)(value >> 16);
            buffer[at + 2] = (byte)(value >> 8);
            buffer[at + 3] = (byte)value;
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            data.CopyTo(body, 4);
            byte[] number = new byte[4];
            PutInt(number, 0, data.Length);
            png.Write(number, 0, 4);
            png.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            PutInt(number, 0, (int)~crc);
            png.Write(number, 0, 4);
        }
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
