// Stands in for Unity's renderer components (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer, ParticleSystemRenderer, MeshFilter, TextMesh): values kept, nothing drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Unity's SkinQuality also has Bone1 = 1 and Bone2 = 2, but this stub has only Auto and Bone4.
    /// </summary>
    public enum SkinQuality { Auto = 0, Bone4 = 4 }
    /// <summary>
    /// Unity's SpriteMaskInteraction also has VisibleOutsideMask = 2, which this stub lacks.
    /// </summary>
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1 }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[1];
        [SerializeField] private bool m_ReceiveShadows = true;
        [SerializeField] private ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        // Which slots already hold this renderer's own copy (runtime state, not copied by Instantiate).
        [System.NonSerialized] private Material[] m_Owned = new Material[1];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }
        public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        // As in Unity: the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
        }

        public Material[] materials
        {
            get
            {
                var result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Own(i);
                return result;
            }
            set { m_Materials = (Material[])value.Clone(); }
        }

        private Material Own(int index)
        {
            if (m_Owned.Length != m_Materials.Length) System.Array.Resize(ref m_Owned, m_Materials.Length);
            Material shared = m_Materials[index];
            if (shared == null) return null;
            if (!ReferenceEquals(m_Owned[index], shared))
            {
                var copy = new Material(shared);
                copy.name = shared.name + " (Instance)";
                m_Materials[index] = copy;
                m_Owned[index] = copy;
            }
            return m_Materials[index];
        }

        // The world-space box of the mesh this renderer draws (a point at its position when none).
        public Bounds bounds
        {
            get
            {
                Mesh mesh = BoundsMesh();
                Transform t = transform;
                if (mesh == null) return new Bounds(t.position, Vector3.zero);
                Bounds local = mesh.LocalBounds;
                Matrix4x4 m = Matrix4x4.TRS(t.position, t.rotation, t.lossyScale);
                Vector3 c = local.center, e = local.size * 0.5f;
                Vector3 min = Vector3.zero, max = Vector3.zero;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = m.MultiplyPoint(new Vector3(c.x + ((i & 1) == 0 ? -e.x : e.x), c.y + ((i & 2) == 0 ? -e.y : e.y), c.z + ((i & 4) == 0 ? -e.z : e.z)));
                    if (i == 0) { min = p; max = p; continue; }
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal virtual Mesh BoundsMesh()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh m_Mesh;
        [SerializeField] private SkinQuality m_Quality;
        [SerializeField] private bool m_UpdateWhenOffscreen;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public SkinQuality quality { get { return m_Quality; } set { m_Quality = value; } }
        public bool updateWhenOffscreen { get { return m_UpdateWhenOffscreen; } set { m_UpdateWhenOffscreen = value; } }

        internal override Mesh BoundsMesh() { return m_Mesh; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Vector2 m_Size = Vector2.one;
        [SerializeField] private SpriteMaskInteraction m_MaskInteraction;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        public SpriteMaskInteraction maskInteraction { get { return m_MaskInteraction; } set { m_MaskInteraction = value; } }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private Color m_EndColor = Color.white;
        [SerializeField] private float m_StartWidth = 1f;
        [SerializeField] private float m_EndWidth = 1f;

        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public Color endColor { get { return m_EndColor; } set { m_EndColor = value; } }
        public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
        public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < m_Positions.Length; i++) m_Positions[i] = positions[i];
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        [System.NonSerialized] private Mesh m_Owned;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        // As in Unity: the first read gives this filter its own copy of the shared mesh, or a new
        // empty mesh when it has none.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                    m_Owned = m_Mesh;
                }
                else if (!ReferenceEquals(m_Owned, m_Mesh))
                {
                    m_Mesh = m_Mesh.Copy();
                    m_Owned = m_Mesh;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = value; }
        }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value; } }
    }
}
