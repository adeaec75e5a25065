// Stand-in for UnityEngine's asset types (TextAsset, Sprite, Texture, Texture2D, RenderTexture, Material, AudioClip): plain holders, no pixels or sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;

        internal TextAsset(string name, string text)
        {
            this.name = name;
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }
    }

    public sealed class Sprite : Object
    {
        internal Sprite()
        {
        }
    }

    public class Texture : Object
    {
        internal Texture()
        {
        }

        public int width { get; internal set; }

        public int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        public byte[] EncodeToPNG()
        {
            // Returns the same fixed eight bytes whatever the texture holds, whereas Unity encodes
            // the texture's actual pixels.
            return new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        }

        public bool LoadImage(byte[] data)
        {
            // Ignores data and always reports success; Unity decodes the image into the texture
            // and returns false when it cannot.
            return true;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active;

        internal RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        internal Material()
        {
        }

        public Texture mainTexture;

        public void SetColor(string name, Color value)
        {
            vectors[name] = new Vector4(value.r, value.g, value.b, value.a);
        }

        public void SetTexture(string name, Texture value)
        {
        }

        public void SetVector(string name, Vector4 value)
        {
            vectors[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            Vector4 value;
            return vectors.TryGetValue(name, out value) ? value : Vector4.zero;
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        public float length
        {
            // Always zero here; Unity gives the clip's duration in seconds.
            get { return 0f; }
        }
    }
}
