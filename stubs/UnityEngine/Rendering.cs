// Stand-in for the Unity engine (not here): sprites, textures, renderers, materials, cameras, particles.
// Nothing is drawn: renderers and particles keep their state; textures hold their pixels; JPG/PNG
// encoding and image decoding hand on to StbImageWriteSharp and StbImageSharp.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Color32[] m_Pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            m_Pixels = new Color32[width * height];
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here; Unity clamps or repeats
        /// them according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = c; }
        public Color[] GetPixels() => m_Pixels.Select(p => (Color)p).ToArray();
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var r = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors) { for (int i = 0; i < m_Pixels.Length && i < colors.Length; i++) m_Pixels[i] = colors[i]; }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        /// <summary>
        /// Leaves the pixels and the format unchanged, whereas Unity switches the texture to a
        /// compressed format.
        /// </summary>
        public void Compress(bool highQuality) { }

        /// <summary>Copies from the active render texture (or the blank screen) into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    Color32 c = rt != null && sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height ? rt.m_Pixels[sy * rt.width + sx] : new Color32(0, 0, 0, 255);
                    SetPixel(destX + i, destY + j, c);
                }
        }

        byte[] Rgba(out int comp)
        {
            comp = format == TextureFormat.RGB24 ? 3 : 4;
            var data = new byte[width * height * comp];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // Unity's rows start at the bottom; image files start at the top.
                    var p = m_Pixels[(height - 1 - y) * width + x];
                    int o = (y * width + x) * comp;
                    data[o] = p.r; data[o + 1] = p.g; data[o + 2] = p.b;
                    if (comp == 4) data[o + 3] = p.a;
                }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            var data = Rgba(out int comp);
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, comp == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
        public byte[] EncodeToJPG(int quality = 75)
        {
            var data = Rgba(out int comp);
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(data, width, height, comp == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
        public bool LoadImage(byte[] bytes)
        {
            try
            {
                var img = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                // The texture takes the image's size but keeps its old format, while Unity changes
                // the format to suit the loaded image.
                width = img.Width; height = img.Height; m_Pixels = new Color32[width * height];
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        int o = (y * width + x) * 4;
                        m_Pixels[(height - 1 - y) * width + x] = new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]);
                    }
                return true;
            }
            catch (Exception) { return false; }
        }
        internal override Object CloneAsset() { var t = (Texture2D)base.CloneAsset(); t.m_Pixels = (Color32[])m_Pixels.Clone(); return t; }
    }

    public class RenderTexture : Texture
    {
        internal Color32[] m_Pixels;
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width; this.height = height;
            m_Pixels = new Color32[width * height];
        }
        public bool Create() => true;
        public void Release() { }
        internal void Clear(Color c) { Color32 p = c; for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = p; }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
        public static void Blit(Texture source, RenderTexture dest)
        {
            // Copies pixels only when the source is a Texture2D or RenderTexture of exactly the
            // destination's size and otherwise does nothing, while Unity scales the source to fill
            // the destination.
            if (source is Texture2D t && t.width == dest.width && t.height == dest.height) Array.Copy(t.m_Pixels, dest.m_Pixels, dest.m_Pixels.Length);
            else if (source is RenderTexture r && r.width == dest.width && r.height == dest.height) Array.Copy(r.m_Pixels, dest.m_Pixels, dest.m_Pixels.Length);
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor) RenderTexture.active?.Clear(backgroundColor);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Returns a new Shader for any name, even one that names no shader, and a new object on
        /// each call; Unity returns null when the shader is not found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        readonly System.Collections.Generic.Dictionary<string, object> m_Props = new System.Collections.Generic.Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; foreach (var p in source.m_Props) m_Props[p.Key] = p.Value; }
        public void SetFloat(string name, float v) => m_Props[name] = v;
        public float GetFloat(string name) => m_Props.TryGetValue(name, out var v) ? (float)v : 0;
        public void SetVector(string name, Vector4 v) => m_Props[name] = v;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public bool packed => false;
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public partial struct Vector4
    {
        public static Vector4 zero => new Vector4(0, 0, 0, 0);
    }

    public enum SpriteMeshType { FullRect, Tight }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// The material is a plain property, so every read returns the same shared instance;
        /// Unity's renderer.material makes a per-renderer copy on first access.
        /// </summary>
        public Material material { get; set; } = new Material((Shader)null);
        public int sortingOrder { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                var b = sprite.bounds;
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), b.size.z));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>An orthographic camera mapping screen pixels to world units; rendering draws nothing but clears its target.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public bool orthographic { get; set; } = true;
        public float aspect => (float)pixelWidth / pixelHeight;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public RenderTexture targetTexture { get; set; }
        public float depth { get; set; }
        public int pixelWidth => targetTexture?.width ?? Screen.width;
        public int pixelHeight => targetTexture?.height ?? Screen.height;
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>
        /// Always maps orthographically from the camera's position, even when orthographic is
        /// false, and ignores the camera's rotation, unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / pixelWidth - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y / pixelHeight - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * pixelWidth, ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * pixelHeight, p.z - c.z);
        }
        public void Render()
        {
            if (targetTexture != null && clearFlags == CameraClearFlags.SolidColor) targetTexture.Clear(backgroundColor);
        }
    }

    public class ParticleSystem : Component
    {
        bool m_Playing;
        public bool isPlaying => m_Playing;
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            m_Playing = true;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.m_Playing = true;
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            m_Playing = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.m_Playing = false;
        }
        public void Pause() => m_Playing = false;
        public void Clear() { }
    }
}
