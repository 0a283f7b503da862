// Stands in for Unity's rendering (textures, materials, shaders, meshes, renderers, cameras, lights,
// fonts): the engine can't be had here. Nothing is drawn; each keeps the values that are set.
// A texture loaded from image bytes takes its size from the PNG or JPEG header.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12,
        RGBA4444 = 13, BGRA32 = 14, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33,
        ETC_RGB4 = 34, ETC2_RGBA8 = 47
    }

    public class Texture : Object
    {
        internal int mWidth;
        internal int mHeight;

        public virtual int width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        public virtual int height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }


    }

    public sealed class Texture2D : Texture
    {
        private Color32[] mPixels;

        private Texture2D()
        {
            mWidth = mHeight = 2;
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            mWidth = width;
            mHeight = height;
            this.format = format;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap)
        {
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        private Color32[] Pixels
        {
            get
            {
                if (mPixels == null || mPixels.Length != mWidth * mHeight)
                {
                    mPixels = new Color32[mWidth * mHeight];
                }
                return mPixels;
            }
        }

        // Takes the size from the image's header (PNG or JPEG); the pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        /// <summary>
        /// markNonReadable is ignored, so pixels stay readable here, where Unity frees its readable
        /// copy. The format is also left as it was, while Unity changes it to suit the decoded
        /// image. Since the pixel array is dropped and rebuilt empty, pixel reads after a load give
        /// all-zero colors.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (!ImageSize(data, out int w, out int h))
            {
                // Unity shows an 8x8 question-mark image for data it can't read.
                mWidth = mHeight = 8;
                return false;
            }
            mWidth = w;
            mHeight = h;
            mPixels = null;
            return true;
        }

        internal static bool ImageSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        public void Apply()
        {
        }

        /// <summary>
        /// Both arguments are ignored and nothing is uploaded; in Unity, makeNoLongerReadable true
        /// makes later pixel reads fail, but not here.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
        {
        }

        public bool Resize(int width, int height)
        {
            mWidth = width;
            mHeight = height;
            mPixels = null;
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            return Resize(width, height);
        }

        public Color GetPixel(int x, int y)
        {
            return Pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            Pixels[Index(x, y)] = color;
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here: with width 4, x = -3 reads
        /// column 0 and x = 9 reads column 3. Unity clamps or repeats them according to the
        /// texture's wrap mode.
        /// </summary>
        private int Index(int x, int y)
        {
            x = Mathf.Clamp(x, 0, Math.Max(0, mWidth - 1));
            y = Mathf.Clamp(y, 0, Math.Max(0, mHeight - 1));
            return y * mWidth + x;
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])Pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            // An array shorter than the texture fills only its first entries and leaves the rest
            // as they were, where Unity reports an error.
            Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length));
        }

    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7, RGB565 = 4, ARGB4444 = 5 }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            mWidth = width;
            mHeight = height;
            this.depth = depth;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
        {
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public static RenderTexture active { get; set; }

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }

    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> sIds = new Dictionary<string, int>();

        private Shader()
        {
        }

        // Unity finds a shader built into the player; here every name gives a blank shader of that name.
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        public int renderQueue { get; set; } = 2000;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var pair in source.mValues)
            {
                mValues[pair.Key] = pair.Value;
            }
            renderQueue = source.renderQueue;
        }

        /// <summary>
        /// The contents are ignored and the shader stays null, where Unity builds a material from
        /// that shader source.
        /// </summary>
        public Material(string contents)
        {
        }

        public Shader shader { get; set; }
        /// <summary>
        /// Reads -1 until it is set, while Unity reports the shader's queue for a material that has
        /// no queue of its own.
        /// </summary>
        public int renderQueue { get; set; } = -1;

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

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        private T Get<T>(string key, T fallback)
        {
            return mValues.TryGetValue(key, out var v) && v is T t ? t : fallback;
        }

        /// <summary>
        /// An ID is stored under its own key, apart from any name, so a value set by name is not
        /// found when read by ID, or the other way round; in Unity, both reach the same property.
        /// </summary>
        private static string Key(int id)
        {
            return "#" + id;
        }

        /// <summary>
        /// Always true here, whatever the name, while Unity answers true only for properties that
        /// the material's shader has.
        /// </summary>
        public bool HasProperty(string name)
        {
            return true;
        }

        public void SetColor(string name, Color value) { mValues[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetColor(int nameID, Color value) { mValues[Key(nameID)] = value; }
        public Color GetColor(int nameID) { return Get(Key(nameID), Color.white); }
        public void SetFloat(string name, float value) { mValues[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetFloat(int nameID, float value) { mValues[Key(nameID)] = value; }
        public float GetFloat(int nameID) { return Get(Key(nameID), 0f); }
        public void SetInt(string name, int value) { mValues[name] = (float)value; }
        public int GetInt(string name) { return (int)Get(name, 0f); }
        public void SetVector(string name, Vector4 value) { mValues[name] = value; }
        public void SetTexture(string name, Texture value) { mValues[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTexture(int nameID, Texture value) { mValues[Key(nameID)] = value; }
        public Texture GetTexture(int nameID) { return Get<Texture>(Key(nameID), null); }
        public void SetTextureOffset(string name, Vector2 value) { mValues[name + "_ST_Offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_Offset", Vector2.zero); }

    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }


        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0,
            SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                border = border
            };
        }
    }

    public sealed class Mesh : Object
    {
        public Mesh()
        {
        }

        /// <summary>
        /// The getters return the stored arrays themselves, so changing one changes the mesh, while
        /// Unity returns copies. The setters also keep the caller's array without copying it or
        /// checking triangle indices, which Unity does.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            uv2 = new Vector2[0];
            colors = new Color[0];
            colors32 = new Color32[0];
            triangles = new int[0];
        }

    }

    public sealed class MeshFilter : Component
    {
        private Mesh mMesh;

        public Mesh sharedMesh { get; set; }

        // Unity gives the filter its own copy of the shared mesh on first use.
        public Mesh mesh
        {
            get
            {
                if (mMesh == null)
                {
                    mMesh = new Mesh();
                    // Only vertices, uv, colors and triangles are carried over, and the copy
                    // shares those arrays with the old shared mesh, while Unity duplicates the
                    // whole mesh.
                    if (sharedMesh != null)
                    {
                        mMesh.vertices = sharedMesh.vertices;
                        mMesh.uv = sharedMesh.uv;
                        mMesh.colors = sharedMesh.colors;
                        mMesh.triangles = sharedMesh.triangles;
                    }
                    sharedMesh = mMesh;
                }
                return mMesh;
            }
            set
            {
                mMesh = value;
                sharedMesh = value;
            }
        }
    }

    public class Renderer : Component
    {
        private Material[] mSharedMaterials = new Material[0];
        private bool mInstanced;

        public bool enabled { get; set; } = true;

        public bool isVisible
        {
            // Only the enabled and active flags decide here, while in Unity it is true only while
            // some camera renders the object.
            get { return enabled && gameObject.activeInHierarchy; }
        }

        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return mSharedMaterials.Length > 0 ? mSharedMaterials[0] : null; }
            set { mSharedMaterials = new[] { value }; mInstanced = false; }
        }

        // Unity gives the renderer its own copies of its materials on first use. The renderer of a blank
        // placeholder (art that can't be had) has a blank material.
        public Material material
        {
            get
            {
                var all = materials;
                if (all.Length == 0 && gameObject.mPlaceholder)
                {
                    all = materials = new[] { new Material((Shader)null) { name = gameObject.name } };
                }
                return all.Length > 0 ? all[0] : null;
            }
            set { sharedMaterial = value; mInstanced = true; }
        }

        public Material[] materials
        {
            get
            {
                if (!mInstanced)
                {
                    mSharedMaterials = Array.ConvertAll(mSharedMaterials, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
                    mInstanced = true;
                }
                return mSharedMaterials;
            }
            set { mSharedMaterials = value ?? new Material[0]; mInstanced = true; }
        }

    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public void Clear()
        {
        }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] mPositions = new Vector3[2];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return mPositions.Length; }
            set { Array.Resize(ref mPositions, value); }
        }

        public void SetVertexCount(int count)
        {
            positionCount = count;
        }

        public void SetPosition(int index, Vector3 position)
        {
            mPositions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return mPositions[index];
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

    }

    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> sCameras = new List<Camera>();

        public Camera()
        {
            sCameras.Add(this);
        }

        // The enabled camera tagged MainCamera, as in Unity.
        public static Camera main
        {
            get
            {
                sCameras.RemoveAll(c => c.mDestroyed);
                return sCameras.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
            }
        }

        public static Camera current
        {
            // Always the main camera here, while in Unity it is the camera now rendering and null
            // outside rendering.
            get { return main; }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public int pixelWidth
        {
            get { return (int)pixelRect.width; }
        }

        public int pixelHeight
        {
            get { return (int)pixelRect.height; }
        }

        public float aspect
        {
            get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
            // A set value is dropped and the ratio always follows pixelRect, while Unity keeps a
            // set aspect until it is reset.
            set { }
        }

        // World to screen and back, with the camera's projection (perspective or orthographic).
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            float halfH = orthographic ? orthographicSize : local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * aspect;
            if (halfH == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + local.x / (2f * halfW), 0.5f + local.y / (2f * halfH), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float z = position.z;
            float halfH = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, z);
            return transform.TransformPoint(local);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            var origin = orthographic ? near : transform.position;
            var dir = orthographic ? transform.forward : near - transform.position;
            return new Ray(origin, dir);
        }

    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public int cullingMask { get; set; } = -1;
    }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
        LowerLeft = 6, LowerCenter = 7, LowerRight = 8
    }

    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    public sealed class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        public Material material { get; set; }
        public int fontSize { get; set; } = 16;
        public bool dynamic
        {
            // Always true here, while Unity gives true only for dynamic fonts.
            get { return true; }
        }

    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;
        public bool richText { get; set; } = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }

    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }

}
