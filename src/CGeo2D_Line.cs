/*
 * Builds a flat rectangular frame in the XZ plane from four quads: bottom and top bars across the
 * full width, and left and right bars between them. Init stores the sizes, fills 16 vertices
 * through setSize, applies fixed UV bands and one color, and assigns a new mesh to the filter. The
 * setters store values; when readOnly is off, changes at or above threshold move the existing
 * vertices in place. A color change rebuilds through Init whatever readOnly is.
 */
using System.Xml.Serialization;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class CGeo2D_Line : CGeo2D {
    [Header("CGeo2D_Line")]
    [SerializeField]
    private float _width = 1f;
    [SerializeField]
    private float _height = 1f;
    /// <summary>
    /// Width of the left and right bars along x.
    /// </summary>
    [SerializeField]
    private float _thickness = 0.2f;
    /// <summary>
    /// Depth of the top and bottom bars along z.
    /// </summary>
    [SerializeField]
    private float _thickness2 = 0.2f;
    [SerializeField]
    private Color _color = Color.white;

    public float m_width {
        get {
            return _width;
        }
        set {
            _width = value;
            // With readOnly on, the value is stored but the mesh stays as built until something
            // calls Init. Changes smaller than threshold are also left undrawn.
            if (readOnly == false && Mathf.Abs(_widthOld - _width) >= threshold) {
                _widthOld = _width;
                // Init always builds 16 vertices, so rewriting positions in place keeps its
                // triangles and UVs valid.
                if (meshFilter.sharedMesh == null)
                    Init(m_width, m_height, m_thickness, m_thickness2, m_color);
                else {
                    Vector3[] vertices = meshFilter.sharedMesh.vertices;
                    setSize(vertices);
                    meshFilter.sharedMesh.vertices = vertices;
                }
            }
        }
    }
    public float m_height {
        get {
            return _height;
        }
        set {
            _height = value;
            if (readOnly == false && Mathf.Abs(_heightOld - _height) >= threshold) {
                _heightOld = _height;
                if (meshFilter.sharedMesh == null)
                    Init(m_width, m_height, m_thickness, m_thickness2, m_color);
                else {
                    Vector3[] vertices = meshFilter.sharedMesh.vertices;
                    setSize(vertices);
                    meshFilter.sharedMesh.vertices = vertices;
                }
            }
        }
    }
    public float m_thickness {
        get {
            return _thickness;
        }
        set {
            _thickness = value;
            if (readOnly == false && Mathf.Abs(_thicknessOld - _thickness) >= threshold) {
                _thicknessOld = _thickness;
                if (meshFilter.sharedMesh == null)
                    Init(m_width, m_height, m_thickness, m_thickness2, m_color);
                else {
                    Vector3[] vertices = meshFilter.sharedMesh.vertices;
                    setSize(vertices);
                    meshFilter.sharedMesh.vertices = vertices;
                }
            }
        }
    }
    public float m_thickness2 {
        get {
            return _thickness2;
        }
        set {
            _thickness2 = value;
            if (readOnly == false && Mathf.Abs(_thickness2Old - _thickness2) >= threshold) {
                _thickness2Old = _thickness2;
                if (meshFilter.sharedMesh == null)
                    Init(m_width, m_height, m_thickness, m_thickness2, m_color);
                else {
                    Vector3[] vertices = meshFilter.sharedMesh.vertices;
                    setSize(vertices);
                    meshFilter.sharedMesh.vertices = vertices;
                }
            }
        }
    }
    public override Color m_color {
        get {
            return _color;
        }
        set {
            // This is not gated by readOnly. Each new color builds a fresh mesh through Init.
            if (_colorOld != value) {
                _color = value;
                _colorOld = value;
                Init(m_width, m_height, m_thickness, m_thickness2, _color);
            }
        }
    }

    /// <summary>
    /// Runs when the component is added or reset in the editor. It builds the mesh and turns off
    /// shadow casting and receiving on the renderer.
    /// </summary>
    void Reset() {
        meshFilter = this.GetComponent<MeshFilter>();
        Init(m_width, m_height, m_thickness, m_thickness2, m_color);
        var meshRenderer = this.GetComponent<MeshRenderer>();
        if (meshRenderer != null) {
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
        }
        meshFilter = this.GetComponent<MeshFilter>();
    }

    /// <summary>
    /// Builds once and then disables the component. The property setters still work while it is
    /// disabled.
    /// </summary>
    void Start() {
        Init(m_width, m_height, m_thickness, m_thickness2, m_color);
        this.enabled = false;
    }

    [Header("Constant Setting")]
    public MeshFilter meshFilter;

    float _widthOld = 1f;
    float _heightOld = 1f;
    float _thicknessOld = 0.2f;
    float _thickness2Old = 0.2f;
    Color _colorOld = Color.blue;

    public float threshold = 0.02f;
    /// <summary>
    /// Defaults to true, so the geometry setters store values without touching the mesh.
    /// </summary>
    public bool readOnly = true;

    /// <summary>
    /// Each call creates a new Mesh and assigns it as the filter's shared mesh.
    /// </summary>
    public void Init(float width, float height, float thickness, float thickness2, Color color) {

        _width = width;
        _widthOld = width;
        _height = height;
        _heightOld = height;
        _thickness = thickness;
        _thicknessOld = thickness;
        _thickness2 = thickness2;
        _thickness2Old = thickness2;
        _color = color;
        _colorOld = color;

        //setting
        Mesh mesh = new Mesh();

        Vector3[] vertices = new Vector3[16];
        setSize(vertices);

        // UV bands with small gaps between them: the bottom bar uses v 0–0.24, the left bar u
        // 0–0.5 and the right bar u 0.5–1 over v 0.26–0.74, and the top bar v 0.76–1. The index
        // order matches setSize.
        Vector2[] uv = {  new Vector2(1f, 0f), new Vector2(0f, 0f),new Vector2(1f, 0.24f), new Vector2(0f, 0.24f),
                          new Vector2(0f, 0.26f), new Vector2(0.5f, 0.26f), new Vector2(0f, 0.74f), new Vector2(0.5f, 0.74f),
                          new Vector2(0.5f, 0.26f), new Vector2(1f, 0.26f), new Vector2(0.5f, 0.74f), new Vector2(1f, 0.74f),
                          new Vector2(1f, 0.76f), new Vector2(0f, 0.76f), new Vector2(1f, 1f), new Vector2(0f, 1f) };

        overrideDefaultUVToAtlaUVIfNeeded(ref uv);

        // Two triangles per bar, in the vertex groups 0–3, 4–7, 8–11 and 12–15.
        int[] tri = {0,1,3, 0,3,2,
                     4,6,5, 5,6,7,
                     8,10,9, 9,10,11,
                     13,12,14, 13,14,15
        };

        Color[] colors = new Color[vertices.Length];
        for (int i = 0; i < colors.Length; i++) {
            colors[i] = _color;
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = tri;
        mesh.colors = colors;

        MeshFilter mf = this.GetComponent<MeshFilter>();
        mf.sharedMesh = mesh;
    }

    /// <summary>
    /// The frame is centered on x=0 and runs from z=0 to z=height. For example, width 2, height 1,
    /// thickness 0.2 and thickness2 0.1 give a bottom bar over x −1..1, z 0..0.1, a left bar over x
    /// −1..−0.8, z 0.1..0.9, and a top bar over z 0.9..1.
    /// </summary>
    private void setSize(Vector3[] vertices) {
        vertices[0] = new Vector3(m_width / 2, 0, 0f);
        vertices[1] = new Vector3(-m_width / 2, 0, 0f);
        vertices[2] = new Vector3(m_width / 2, 0, m_thickness2);
        vertices[3] = new Vector3(-m_width / 2, 0, m_thickness2);

        // The side bars span only between the top and bottom bars, so no two bars overlap.
        vertices[4] = new Vector3(-m_width / 2, 0, m_thickness2);
        vertices[6] = new Vector3(-m_width / 2, 0, m_height - m_thickness2);
        vertices[5] = new Vector3(-m_width / 2 + m_thickness, 0, m_thickness2);
        vertices[7] = new Vector3(-m_width / 2 + m_thickness, 0, m_height - m_thickness2);

        vertices[9] = new Vector3(m_width / 2, 0, m_thickness2);
        vertices[11] = new Vector3(m_width / 2, 0, m_height - m_thickness2);
        vertices[8] = new Vector3(m_width / 2 - m_thickness, 0, m_thickness2);
        vertices[10] = new Vector3(m_width / 2 - m_thickness, 0, m_height - m_thickness2);

        vertices[12] = new Vector3(-m_width / 2, 0, m_height - m_thickness2);
        vertices[14] = new Vector3(-m_width / 2, 0, m_height);
        vertices[13] = new Vector3(m_width / 2, 0, m_height - m_thickness2);
        vertices[15] = new Vector3(m_width / 2, 0, m_height);

    }
}
