// Stand-in for Unity's asset types (the Unity engine is not available here): nothing is rendered; art is a blank
// placeholder that keeps its size and the values the code sets.
namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            _pixels = new Color[w * h];
        }

        public Color[] GetPixels()
        {
            return (Color[])_pixels.Clone();
        }

        /// <summary>
        /// This stub takes an array of any length. Unity requires width × height colours for the
        /// whole texture.
        /// </summary>
        public void SetPixels(Color[] colors)
        {
            _pixels = (Color[])colors.Clone();
        }

        public void Apply()
        {
        }

        /// <summary>Nothing is rendered, so the pixels read back from the active render texture are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
        }
    }

    public sealed class Font : Object
    {
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            _properties = new System.Collections.Generic.Dictionary<string, object>(source._properties);
        }

        private readonly System.Collections.Generic.Dictionary<string, object> _properties = new System.Collections.Generic.Dictionary<string, object>();

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        private T Get<T>(string name, T fallback)
        {
            object value;
            return _properties.TryGetValue(name, out value) ? (T)value : fallback;
        }

        public Color GetColor(string name)
        {
            return Get(name, name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f));
        }

        public void SetColor(string name, Color value)
        {
            _properties[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return Get<Texture>(name, null);
        }

        public void SetTexture(string name, Texture value)
        {
            _properties[name] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            return Get(name + "_ST_Offset", Vector2.zero);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            _properties[name + "_ST_Offset"] = value;
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// This stub makes a shader for any name. Unity gives null when no shader of that name is
        /// found.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }
}
