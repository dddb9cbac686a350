// Stand-in for UnityEngine's graphics and audio types (Unity engine API): plain data holders, nothing is drawn or played; Camera projects points.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// Unity's Mesh.vertices, and the other array properties of Mesh, return a new copy on each
        /// get. Here the stored array itself comes back, so writing into it changes the mesh
        /// without a set.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get { return colors.Select(c => (Color32)c).ToArray(); } set { colors = value.Select(c => (Color)c).ToArray(); } }
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        public int vertexCount { get { return vertices.Length; } }
        public void Clear() { vertices = normals = new Vector3[0]; tangents = new Vector4[0]; uv = uv2 = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 l_min = vertices.Aggregate(Vector3.Min), l_max = vertices.Aggregate(Vector3.Max);
            bounds = new Bounds((l_min + l_max) * 0.5f, l_max - l_min);
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader name it cannot find. This stub always returns a new
        /// Shader carrying the given name, so a null check after Find never fires.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            m_colors = new Dictionary<string, Color>(source.m_colors); m_textures = new Dictionary<string, Texture>(source.m_textures);
        }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
        public Color GetColor(string propertyName) { Color c; return m_colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }
        /// <summary>
        /// Unity answers from the properties the shader declares. Here only names already passed to
        /// SetColor or SetTexture count, including through the color and mainTexture setters, so a
        /// new material reports none.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_colors.ContainsKey(propertyName) || m_textures.ContainsKey(propertyName); }
        /// <summary>
        /// This stub always reports success and ignores the pass number. Unity returns false when
        /// the pass should not be rendered.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_pixels;
        byte[] m_png;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; }
        public TextureFormat format { get; private set; }

        // Reads the size from a PNG or JPEG header; the pixels are not decoded (blank).
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ReadImageSize(data, out w, out h)) { width = height = 8; m_pixels = null; m_png = null; return false; }
            width = w; height = h; m_pixels = null;
            m_png = data.Length > 8 && data[0] == 0x89 && data[1] == 'P' ? data : null;
            return true;
        }
        internal static bool ReadImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            for (int i = 2; d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8 && i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                int l_marker = d[i + 1], l_length = (d[i + 2] << 8) | d[i + 3];
                if (l_marker >= 0xC0 && l_marker <= 0xCF && l_marker != 0xC4 && l_marker != 0xC8 && l_marker != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8];
                    return true;
                }
                i += 2 + l_length;
            }
            return false;
        }
        public Color32[] GetPixels32() { return (Color32[])(m_pixels ?? new Color32[width * height]).Clone(); }
        public void SetPixels32(Color32[] colors) { m_pixels = (Color32[])colors.Clone(); m_png = null; }
        // Nothing is rendered here: the pixels read are blank.
        public void ReadPixels(Rect source, int destX, int destY) { if (m_pixels == null) m_pixels = new Color32[width * height]; m_png = null; }
        public void Apply() { }

        // A PNG of the pixels (RGBA, 8 bits, no filter).
        public byte[] EncodeToPNG()
        {
            // A texture loaded from PNG bytes returns those same bytes, copied, until SetPixels32
            // or ReadPixels clears them. Unity encodes the texture's pixels instead.
            if (m_png != null) return (byte[])m_png.Clone();
            Color32[] l_pixels = m_pixels ?? new Color32[width * height];
            MemoryStream l_raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                l_raw.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 c = l_pixels[y * width + x]; l_raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4); }
            }
            MemoryStream l_z = new MemoryStream();
            using (ZLibStream l_zs = new ZLibStream(l_z, CompressionLevel.Optimal, true)) l_raw.WriteTo(l_zs);
            MemoryStream l_png = new MemoryStream();
            l_png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] l_ihdr = new byte[13];
            BigEndian(l_ihdr, 0, width); BigEndian(l_ihdr, 4, height); l_ihdr[8] = 8; l_ihdr[9] = 6;
            Chunk(l_png, "IHDR", l_ihdr); Chunk(l_png, "IDAT", l_z.ToArray()); Chunk(l_png, "IEND", new byte[0]);
            return l_png.ToArray();
        }
        static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string p_type, byte[] p_data)
        {
            byte[] l_head = new byte[8];
            BigEndian(l_head, 0, p_data.Length);
            for (int i = 0; i < 4; i++) l_head[4 + i] = (byte)p_type[i];
            s.Write(l_head, 0, 8); s.Write(p_data, 0, p_data.Length);
            uint l_crc = 0xFFFFFFFF;
            foreach (byte b in l_head.Skip(4).Concat(p_data))
            {
                l_crc ^= b;
                for (int k = 0; k < 8; k++) l_crc = (l_crc & 1) != 0 ? 0xEDB88320 ^ (l_crc >> 1) : l_crc >> 1;
            }
            byte[] l_tail = new byte[4];
            BigEndian(l_tail, 0, (int)~l_crc);
            s.Write(l_tail, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    // No camera here: there is no device, and a texture never plays.
    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName; width = requestedWidth; height = requestedHeight;
        }
        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = devices.Any(d => d.name == deviceName); }
        public void Stop() { isPlaying = false; }
        public Color32[] GetPixels32() { return new Color32[width * height]; }
    }

    public class Renderer : Component
    {
        bool m_ownMaterial;
        public bool enabled { get; set; } = true;
        // Unity gives this renderer its own copy of the shared material on first access.
        public Material material
        {
            get { if (!m_ownMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); m_ownMaterial = true; } return sharedMaterial; }
            set { sharedMaterial = value; m_ownMaterial = true; }
        }
        public Material sharedMaterial { get; set; }
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component
    {
        Mesh m_mesh;
        public Mesh mesh { get { return m_mesh ?? (m_mesh = new Mesh()); } set { m_mesh = value; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class BoxCollider : Collider { }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public sealed class AudioClip : Object
    {
        internal byte[] m_data;
    }

    // Nothing is heard: Play / PlayOneShot record the clip and the volume.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public AudioClip lastPlayedClip { get; private set; }
        public float lastPlayedVolume { get; private set; }
        public void Play() { if (clip != null) { isPlaying = true; Record(clip, volume); } }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip p_clip) { PlayOneShot(p_clip, 1f); }
        public void PlayOneShot(AudioClip p_clip, float volumeScale) { if (p_clip != null) Record(p_clip, volume * volumeScale); }
        void Record(AudioClip p_clip, float p_volume) { lastPlayedClip = p_clip; lastPlayedVolume = p_volume; }
    }

    public sealed class Camera : Behaviour
    {
        Matrix4x4? m_projection;
        float? m_aspect;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public TransparencySortMode transparencySortMode { get; set; }
        public float aspect { get { return m_aspect ?? (Screen.height > 0 ? (float)Screen.width / Screen.height : 1f); } set { m_aspect = value; } }

        // Set by the caller, else a perspective one made from fieldOfView, aspect and the clip planes.
        public Matrix4x4 projectionMatrix
        {
            get { return m_projection ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
            set { m_projection = value; }
        }
        // World to view space: the inverse of the transform's matrix, then z flipped (view space looks down -z).
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l_view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 l_clip = projectionMatrix * new Vector4(l_view.x, l_view.y, l_view.z, 1f);
            float w = l_clip.w == 0f ? 1f : l_clip.w;
            return new Vector3((l_clip.x / w + 1f) * 0.5f * Screen.width, (l_clip.y / w + 1f) * 0.5f * Screen.height, -l_view.z);
        }
    }

    public sealed class TextAsset : Object
    {
        internal byte[] m_bytes;
        internal TextAsset(byte[] p_bytes) { m_bytes = p_bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
    }

    // Nothing is drawn: the calls are accepted and do nothing.
    public static class GL
    {
        public const int QUADS = 7;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }
    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
    }
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Every operation reports itself finished at once, so a loop waiting on isDone never
        /// waits. Unity reports false until the work completes.
        /// </summary>
        public bool isDone { get { return true; } }
    }

    // Loads the files under <dataPath>/Resources; a path is without its extension, its kind follows the extension.
    public static class Resources
    {
        static readonly string[] s_textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
        static readonly string[] s_imageExtensions = { ".png", ".jpg", ".jpeg" };
        static readonly string[] s_audioExtensions = { ".wav", ".ogg", ".mp3" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string l_full = Path.Combine(Application.dataPath, "Resources", path.Replace('\\', '/'));
            string l_dir = Path.GetDirectoryName(l_full), l_name = Path.GetFileName(l_full);
            if (!Directory.Exists(l_dir)) return null;
            foreach (string l_file in Directory.GetFiles(l_dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (Path.GetFileNameWithoutExtension(l_file) != l_name || l_file.EndsWith(".meta")) continue;
                Object l_asset = FromBytes(l_name, Path.GetExtension(l_file), File.ReadAllBytes(l_file));
                if (l_asset != null && systemTypeInstance.IsInstanceOfType(l_asset)) return l_asset;
            }
            return null;
        }
        // The asset that a file of this extension gives in Unity (also used by AssetBundle).
        internal static Object FromBytes(string p_name, string p_extension, byte[] p_bytes)
        {
            string l_ext = p_extension.ToLowerInvariant();
            Object l_asset = null;
            if (s_textExtensions.Contains(l_ext)) l_asset = new TextAsset(p_bytes);
            else if (s_imageExtensions.Contains(l_ext)) { Texture2D t = new Texture2D(2, 2); t.LoadImage(p_bytes); l_asset = t; }
            else if (s_audioExtensions.Contains(l_ext)) l_asset = new AudioClip { m_data = p_bytes };
            if (l_asset != null) l_asset.name = p_name;
            return l_asset;
        }
        /// <summary>
        /// Unity unloads assets that nothing references. This stub only runs a .NET garbage
        /// collection and returns an operation that is already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { GC.Collect(); return new AsyncOperation(); }
    }
}
