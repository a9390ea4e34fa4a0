// Stand-in for Unity's rendering-side types: nothing is drawn. Camera keeps orthographic math; renderers, sprites,
// text meshes and materials keep their values; Texture2D keeps pixels and encodes PNG/JPG; Graphics.Blit copies scaled,
// sampled by the source's filter mode.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float fieldOfView = 60f;
        public Color backgroundColor = Color.black;
        public int cullingMask = -1;
        public float depth;
        public RenderTexture targetTexture;

        /// <summary>The enabled camera on the active object named "Main Camera".</summary>
        public static Camera main
        {
            // Matches the object name "Main Camera", not a tag; in Unity Camera.main is the first
            // enabled camera tagged "MainCamera".
            get
            {
                var go = GameObject.Find("Main Camera");
                return go == null ? null : go.GetComponents<Camera>().FirstOrDefault(c => c.enabled);
            }
        }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        /// <summary>
        /// These come from Screen even when targetTexture is set; in Unity a camera that draws into
        /// a texture measures that texture.
        /// </summary>
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        float HalfW { get { return orthographicSize * aspect; } }

        /// <summary>
        /// The conversions always use orthographic math, even when orthographic is false; in Unity
        /// a perspective camera projects through fieldOfView.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var p = transform.position;
            return new Vector3(p.x + (v.x * 2f - 1f) * HalfW, p.y + (v.y * 2f - 1f) * orthographicSize, p.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3((w.x - p.x) / HalfW * 0.5f + 0.5f, (w.y - p.y) / orthographicSize * 0.5f + 0.5f, w.z - p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
        public Vector3 WorldToScreenPoint(Vector3 w) { var v = WorldToViewportPoint(w); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Ray ScreenPointToRay(Vector3 s) { var w = ScreenToWorldPoint(s); return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward); }
        public Ray ViewportPointToRay(Vector3 v) { var w = ViewportToWorldPoint(v); return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward); }
        internal bool Sees(Bounds b)
        {
            var p = transform.position;
            return new Bounds(new Vector3(p.x, p.y, 0), new Vector3(HalfW * 2, orthographicSize * 2, 0)).Intersects(new Bounds(new Vector3(b.center.x, b.center.y), b.size));
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader, whatever the name; in Unity Find returns null when no shader
        /// has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
        /// <summary>
        /// These setters store nothing, so color and mainTexture never change through them; in
        /// Unity setting "_Color" or "_MainTex" this way changes what color and mainTexture read
        /// back.
        /// </summary>
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { }
        public void SetTexture(string name, Texture value) { }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public Material material = new Material((Shader)null);
        /// <summary>
        /// material and sharedMaterial are one field here; in Unity reading material gives the
        /// renderer its own copy, so its edits don't reach the shared material.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return new[] { material }; } }
        public bool isVisible { get { return Engine.IsVisible(this); } }
        public virtual Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0)); } }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time = 1f; public void Clear() { } }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public override Bounds bounds
        {
            get
            {
                var size = sprite != null ? sprite.bounds.size : Vector3.zero;
                return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
            }
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1f;
        public TextAnchor anchor;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
    }

    public sealed class Texture2D : Texture
    {
        internal Color[] pixels;
        public TextureFormat format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = Enumerable.Repeat(new Color(0.8f, 0.8f, 0.8f, 1f), width * height).ToArray();
        }
        /// <summary>
        /// Clamps out-of-range coordinates whatever wrapMode is; in Unity a Repeat texture wraps
        /// them instead.
        /// </summary>
        public Color GetPixel(int x, int y) { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); return pixels[y * width + x]; }
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx), Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx), ty);
        }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color32[] GetPixels32() { return pixels.Select(c => (Color32)c).ToArray(); }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels32(Color32[] colors) { SetPixels(colors.Select(c => (Color)c).ToArray()); }
        public void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
        public bool Resize(int w, int h, TextureFormat f, bool mip) { Resize(w, h); format = f; return true; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>Reads the active RenderTexture into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            if (rt == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < width && destY + y < height) pixels[(destY + y) * width + destX + x] = rt.pixels[((int)source.y + y) * rt.width + (int)source.x + x];
        }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { ReadPixels(source, destX, destY); }
        /// <summary>
        /// Decodes nothing and always gives false, leaving the texture unchanged; in Unity it
        /// decodes PNG or JPG data and resizes the texture to fit.
        /// </summary>
        public bool LoadImage(byte[] data) { return false; }

        byte[] Rgba()
        {
            var bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    bytes[i] = c.r; bytes[i + 1] = c.g; bytes[i + 2] = c.b; bytes[i + 3] = c.a;
                }
            return bytes;
        }
        public byte[] EncodeToPNG()
        {
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(Rgba(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality)
        {
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(Rgba(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }
    }

    public sealed class RenderTexture : Texture
    {
        internal Color[] pixels;
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public bool Create() { return true; }
        public void Release() { }
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>A plain scaled copy of the source into the destination, sampled by the source's filter mode (the material's shader is not run); the destination is left active, as in Unity.</summary>
        public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, (Material)null); }
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            RenderTexture.active = dest;
            var src = source as Texture2D;
            if (src == null || dest == null) return;
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[y * dest.width + x] = src.filterMode == FilterMode.Point
                        ? src.GetPixel(Mathf.FloorToInt((x + 0.5f) * src.width / dest.width), Mathf.FloorToInt((y + 0.5f) * src.height / dest.height))
                        : src.GetPixelBilinear((x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D _texture;
        Rect _rect;
        Vector2 _pivot;
        float _ppu = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { _texture = texture, _rect = rect, _pivot = pivot, _ppu = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
        public Texture2D texture { get { return _texture; } }
        public Rect rect { get { return _rect; } }
        public Rect textureRect { get { return _rect; } }
        public Vector2 pivot { get { return _pivot; } }
        public float pixelsPerUnit { get { return _ppu; } }
        /// <summary>
        /// The box is always centred on zero, whatever the pivot; in Unity the pivot shifts the
        /// sprite's bounds centre.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(_rect.width / _ppu, _rect.height / _ppu, 0)); } }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }
}
