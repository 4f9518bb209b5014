// Stands in for Unity's rendering assets (Shader, Material, Texture, Texture2D, Texture3D, RenderTexture, Mesh, Sprite), command buffers and their enums: values kept, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
    public enum OpaqueSortMode { Default, FrontToBack, NoDistanceSort }
    public enum CameraEvent { BeforeForwardOpaque = 10, AfterImageEffectsOpaque = 13 }
    public enum GraphicsDeviceType { Direct3D9 = 1, Direct3D11 = 2, OpenGLES2 = 8, Metal = 16, Direct3D12 = 18, Vulkan = 21 }

    // A list of rendering commands a camera runs at one of its events: the draws recorded are
    // kept (renderer, material, sub-mesh), nothing is drawn.
    public class CommandBuffer
    {
        public struct Draw
        {
            public Renderer renderer;
            public Material material;
            public int submeshIndex;

            public override string ToString()
            {
                string drawn = renderer == null ? "null" : renderer.transform.parent != null ? renderer.transform.parent.name + "/" + renderer.name : renderer.name;
                return drawn + " with " + (material != null ? material.name : "null") + " #" + submeshIndex;
            }
        }

        private readonly List<Draw> m_Draws = new List<Draw>();

        public string name { get; set; }

        public void Clear() { m_Draws.Clear(); }

        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex)
        {
            m_Draws.Add(new Draw { renderer = renderer, material = material, submeshIndex = submeshIndex });
        }

        public override string ToString()
        {
            return name + " [" + string.Join(", ", m_Draws) + "]";
        }
    }
}

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, RGB565 = 4, ARGB4444 = 5, Default = 7, DefaultHDR = 9, RGB111110Float = 22 }
    public enum RenderTextureReadWrite { Default = 0 }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();
        private static readonly HashSet<string> s_Keywords = new HashSet<string>();

        public int maximumLOD { get; set; } = -1;

        // Every shader of the project is taken to exist: the same name gives the same Shader.
        public static Shader Find(string name)
        {
            Shader shader;
            // A name with no cached shader gets a new Shader here, so Find never returns null;
            // Unity's Shader.Find returns null for a shader it can't find.
            if (!s_Found.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Found[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id))
            {
                id = s_Ids.Count + 1;
                s_Ids[name] = id;
            }
            return id;
        }

        public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return s_Keywords.Contains(keyword); }

        public static void SetGlobalFloat(string name, float value) { s_Globals[PropertyToID(name)] = value; }
        public static void SetGlobalFloat(int nameID, float value) { s_Globals[nameID] = value; }
        public static void SetGlobalColor(string name, Color value) { s_Globals[PropertyToID(name)] = value; }
        public static void SetGlobalColor(int nameID, Color value) { s_Globals[nameID] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { s_Globals[PropertyToID(name)] = value; }
        public static void SetGlobalTexture(string name, Texture value) { s_Globals[PropertyToID(name)] = value; }
        public static void SetGlobalTexture(int nameID, Texture value) { s_Globals[nameID] = value; }
        public static void SetGlobalVectorArray(int nameID, Vector4[] values) { s_Globals[nameID] = (Vector4[])values.Clone(); }

        public static float GetGlobalFloat(string name) { return Get<float>(s_Globals, PropertyToID(name)); }
        public static Color GetGlobalColor(string name) { return Get<Color>(s_Globals, PropertyToID(name)); }
        public static Vector4 GetGlobalVector(string name) { return Get<Vector4>(s_Globals, PropertyToID(name)); }
        public static Texture GetGlobalTexture(string name) { return Get<Texture>(s_Globals, PropertyToID(name)); }
        public static Vector4[] GetGlobalVectorArray(string name) { return Get<Vector4[]>(s_Globals, PropertyToID(name)); }

        internal static T Get<T>(Dictionary<int, object> store, int id)
        {
            object value;
            return store.TryGetValue(id, out value) && value is T ? (T)value : default(T);
        }

        internal static void ResetState()
        {
            s_Found.Clear();
            s_Globals.Clear();
            s_Keywords.Clear();
        }
    }

    public class Material : Object
    {
        private static readonly int s_Color = Shader.PropertyToID("_Color");
        private static readonly int s_MainTex = Shader.PropertyToID("_MainTex");

        private Shader m_Shader;
        private readonly Dictionary<int, object> m_Props = new Dictionary<int, object>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        private readonly Dictionary<string, string> m_Tags = new Dictionary<string, string>();
        private readonly Dictionary<int, Vector2> m_Offsets = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, Vector2> m_Scales = new Dictionary<int, Vector2>();

        public Material(Shader shader)
        {
            m_Shader = shader;
            if (shader != null) name = shader.name;
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value is System.Array ? ((System.Array)kv.Value).Clone() : kv.Value;
            m_Keywords.UnionWith(source.m_Keywords);
            foreach (var kv in source.m_Tags) m_Tags[kv.Key] = kv.Value;
            foreach (var kv in source.m_Offsets) m_Offsets[kv.Key] = kv.Value;
            foreach (var kv in source.m_Scales) m_Scales[kv.Key] = kv.Value;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor(s_Color); }
            set { SetColor(s_Color, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(s_MainTex); }
            set { SetTexture(s_MainTex, value); }
        }

        // Every shader of the project is taken to exist, with every property.
        public bool HasProperty(string name) { return true; }

        public void SetFloat(string name, float value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { m_Props[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Shader.Get<float>(m_Props, nameID); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetColor(string name, Color value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { m_Props[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID)
        {
            object value;
            if (!m_Props.TryGetValue(nameID, out value)) return default(Color);
            if (value is Vector4) { var v = (Vector4)value; return new Color(v.x, v.y, v.z, v.w); }
            return value is Color ? (Color)value : default(Color);
        }

        public void SetVector(string name, Vector4 value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { m_Props[nameID] = value; }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID)
        {
            object value;
            if (!m_Props.TryGetValue(nameID, out value)) return default(Vector4);
            if (value is Color) { var c = (Color)value; return new Vector4(c.r, c.g, c.b, c.a); }
            return value is Vector4 ? (Vector4)value : default(Vector4);
        }

        public void SetVectorArray(string name, Vector4[] values) { m_Props[Shader.PropertyToID(name)] = (Vector4[])values.Clone(); }
        public void SetVectorArray(int nameID, Vector4[] values) { m_Props[nameID] = (Vector4[])values.Clone(); }
        public Vector4[] GetVectorArray(string name) { return Shader.Get<Vector4[]>(m_Props, Shader.PropertyToID(name)); }

        public void SetMatrix(string name, Matrix4x4 value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetMatrix(int nameID, Matrix4x4 value) { m_Props[nameID] = value; }
        public Matrix4x4 GetMatrix(string name) { return Shader.Get<Matrix4x4>(m_Props, Shader.PropertyToID(name)); }

        public void SetTexture(string name, Texture value) { m_Props[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { m_Props[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Shader.Get<Texture>(m_Props, nameID); }

        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[Shader.PropertyToID(name)] = value; }
        public void SetTextureScale(string name, Vector2 value) { m_Scales[Shader.PropertyToID(name)] = value; }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

        public void SetOverrideTag(string tag, string val)
        {
            if (string.IsNullOrEmpty(val)) m_Tags.Remove(tag); else m_Tags[tag] = val;
        }

        /// <summary>
        /// Always returns true and sets nothing up, while Unity's SetPass activates the pass for
        /// the next immediate draw and returns false when it can't.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Texture : Object
    {
        [SerializeField] private int m_Width;
        [SerializeField] private int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Color[] GetPixels()
        {
            if (m_Pixels == null) m_Pixels = new Color[width * height];
            return (Color[])m_Pixels.Clone();
        }

        public void SetPixels(Color[] colors) { m_Pixels = (Color[])colors.Clone(); }
    }

    public sealed class Texture3D : Texture
    {
        private Color[] m_Pixels;

        /// <summary>
        /// mipChain is ignored, so no mip levels are kept, whereas Unity builds a mip chain when it
        /// is true.
        /// </summary>
        public Texture3D(int width, int height, int depth, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; private set; }
        public TextureFormat format { get; private set; }

        public void SetPixels(Color[] colors) { m_Pixels = (Color[])colors.Clone(); }
        public Color[] GetPixels() { return m_Pixels == null ? new Color[width * height * depth] : (Color[])m_Pixels.Clone(); }
        /// <summary>
        /// Does nothing here because SetPixels already makes the pixels readable through GetPixels;
        /// in Unity, Apply is what uploads the set pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;

        /// <summary>
        /// Always makes a new texture, whereas Unity hands back a released temporary texture of
        /// matching size and format from its pool when one is free.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
        {
            var rt = new RenderTexture();
            rt.width = width;
            rt.height = height;
            rt.depth = depthBuffer;
            rt.format = format;
            rt.antiAliasing = antiAliasing;
            s_Temporary.Add(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            // Only drops the texture from s_Temporary; Unity instead keeps it in its pool for a
            // later GetTemporary to reuse.
            s_Temporary.Remove(temp);
            if (temp != null && active == temp) active = null;
        }

        // Taken by GetTemporary and not released yet.
        internal static readonly List<RenderTexture> s_Temporary = new List<RenderTexture>();

        public void DiscardContents() { }
        public void DiscardContents(bool discardColor, bool discardDepth) { }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Vector2[] m_Uv2 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private int[][] m_Triangles = { new int[0] };

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }

        public Color32[] colors32
        {
            get
            {
                var result = new Color32[m_Colors.Length];
                for (int i = 0; i < result.Length; i++) result[i] = m_Colors[i];
                return result;
            }
            set
            {
                m_Colors = new Color[value.Length];
                for (int i = 0; i < value.Length; i++) m_Colors[i] = value[i];
            }
        }

        public int subMeshCount
        {
            get { return m_Triangles.Length; }
            set { System.Array.Resize(ref m_Triangles, value); for (int i = 0; i < value; i++) if (m_Triangles[i] == null) m_Triangles[i] = new int[0]; }
        }

        // All sub-meshes' triangles, one after another.
        public int[] triangles
        {
            get { var all = new List<int>(); foreach (var t in m_Triangles) all.AddRange(t); return all.ToArray(); }
            set { m_Triangles = new[] { (int[])value.Clone() }; }
        }

        /// <summary>
        /// Indices are stored unchecked, whereas Unity rejects triangles whose indices reach past
        /// the vertex count.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) { m_Triangles[submesh] = (int[])triangles.Clone(); }
        public void SetTriangles(List<int> triangles, int submesh) { m_Triangles[submesh] = triangles.ToArray(); }

        internal Bounds LocalBounds
        {
            get
            {
                if (m_Vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 min = m_Vertices[0], max = m_Vertices[0];
                foreach (var v in m_Vertices)
                {
                    min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                    max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Uv2 = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[m_Triangles.Length][];
            for (int i = 0; i < m_Triangles.Length; i++) m_Triangles[i] = new int[0];
        }

        public void MarkDynamic() { }

        internal Mesh Copy()
        {
            var copy = new Mesh();
            copy.name = name + " Instance";
            copy.m_Vertices = m_Vertices;
            copy.m_Uv = m_Uv;
            copy.m_Uv2 = m_Uv2;
            copy.m_Colors = m_Colors;
            copy.m_Triangles = (int[][])m_Triangles.Clone();
            return copy;
        }
    }
}
