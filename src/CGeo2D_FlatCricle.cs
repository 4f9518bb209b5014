/*
 * Generates a ring or arc band mesh in the XZ plane whose UVs are projected from the vertex
 * positions, so a round texture maps onto the band as if onto a flat disc. Init picks segment
 * counts, fills reused arrays and assigns them to the filter's mesh. setRadius lays out the inner
 * and outer vertex rows and trims the final segment to the fraction. The setters store new values
 * and rebuild through Init or, for radius and thickness with a fixed side count, only reposition
 * the existing vertices.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class CGeo2D_FlatCricle : CGeo2D {

    [Header("CGeo2D_FlatCricle")]

    [SerializeField]
    private float _radius = 1f;
    [SerializeField]
    private float _thickness = 0.2f;


    [SerializeField]
    [Range(0, 1)]
    private float _fraction = 0.5f;
    [SerializeField]
    private Color _color = Color.white;


    public float m_radius {
        get {
            return _radius;
        }
        set {
            _radius = value;
            // Changes smaller than threshold are kept in _radius but not drawn. For example, from
            // 2, setting 2.01 does nothing visible, while 2.05 updates the mesh.
            if (Mathf.Abs(_radiusOld - _radius) >= threshold) {
                _radiusOld = _radius;
                // With sides at 0, radius changes the segment count, so Init must rebuild. With a
                // fixed count, the positions are rewritten in place and the UVs stay as projected
                // by the last Init.
                if (sides == 0 || meshFilter.sharedMesh == null)
                    Init(_radius, _thickness, _fraction, _color);
                else {
                    //Performance
                    Vector3[] vertices = meshFilter.sharedMesh.vertices;
                    setRadius(vertices);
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
            if (Mathf.Abs(_thicknessOld - _thickness) >= threshold) {
                _thicknessOld = _thickness;
                if (sides == 0 || meshFilter.sharedMesh == null)
                    Init(_radius, _thickness, _fraction, _color);
                else {
                    //Performance
                    Vector3[] vertices = meshFilter.sharedMesh.vertices;
                    setRadius(vertices);
                    meshFilter.sharedMesh.vertices = vertices;
                }
            }
        }
    }
    public float m_fraction {
        get {
            return _fraction;
        }
        set {
            // Comparing the clamped value means any input above 1 counts as 1.
            if (_fractionOld != Mathf.Clamp01(value)) {
                _fraction = Mathf.Clamp01(value);
                _fractionOld = _fraction;
                // The renderer is toggled only if one is found. Fractions up to 0.01 hide it and
                // skip the rebuild: 0.005 hides, while 0.02 shows and rebuilds. Without a
                // renderer, Init runs for any value.
                if (MeshRendererCache) {
                    if (_fractionOld <= 0.01f) {
                        MeshRendererCache.enabled = false;
                        return;
                    }
                    else {
                        MeshRendererCache.enabled = true;
                    }
                }
                Init(_radius, _thickness, _fraction, _color);
            }
        }
    }
    public override Color m_color {
        get {
            return _color;
        }
        set {
            // _colorOld starts as black, so assigning black first does not rebuild. Init leaves
            // _colorOld untouched.
            if (_colorOld != value) {
                _color = value;
                _colorOld = value;
                Init(_radius, _thickness, _fraction, _color);
            }
        }
    }

    void Start() {
        Init(m_radius, m_thickness, m_fraction, _color);
    }

    MeshRenderer _meshRendererCache;
    /// <summary>
    /// Looks the renderer up once and reuses it. Unity's bool test also treats a destroyed
    /// component as missing.
    /// </summary>
    MeshRenderer MeshRendererCache {
        get {
            if (!_meshRendererCache) {
                _meshRendererCache = this.GetComponent<MeshRenderer>();
            }
            return _meshRendererCache;
        }
    }
    void Reset() {
        meshFilter = this.GetComponent<MeshFilter>();
        Init(m_radius, m_thickness, m_fraction, _color);
        if (MeshRendererCache != null) {
            MeshRendererCache.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            MeshRendererCache.receiveShadows = false;
        }
    }
    /// <summary>
    /// Builds only while the filter field is unassigned. Later enables keep the mesh already built.
    /// </summary>
    void OnEnable() {
        if (meshFilter == null) {
            meshFilter = this.GetComponent<MeshFilter>();
            Init(m_radius, m_thickness, m_fraction, _color);
        }
    }

    [Header("Constant Setting")]
    public MeshFilter meshFilter;

    Vector3[] vertices;
    Vector2[] uv;
    Color[] colors;
    int[] tri;

    float _radiusOld = 1f;
    float _thicknessOld = 0.2f;
    float _fractionOld = 0.5f;
    Color _colorOld = Color.black;

    /// <summary>
    /// _sidesOfCircle is the segment count of a full turn; _sidesGenerated is the number of
    /// segments covering the fraction.
    /// </summary>
    int _sidesGenerated = 8;
    int _sidesOfCircle = 8;
    public float threshold = 0.02f;
    public int sides = 8;

    public void Init(float radius, float thickness, float fraction, Color color) {

        _radius = radius;
        _radiusOld = radius;
        _thickness = thickness;
        _thicknessOld = thickness;
        _fraction = fraction;
        _fractionOld = fraction;
        _color = color;

        if (sides == 0) {
            // Each segment's angle has a sine of 0.05/radius. For radius 2, asin(0.025)≈0.025 rad
            // and 2π/0.025≈251.3, so there are 251 sides and at least 3.
            _sidesOfCircle = Mathf.FloorToInt(2 * Mathf.PI / Mathf.Asin(0.05f / radius));
            _sidesOfCircle = Mathf.Max(_sidesOfCircle, 3);
            _sidesGenerated = Mathf.CeilToInt(_sidesOfCircle * _fraction);
        }
        else {
            _sidesOfCircle = sides;
            _sidesGenerated = Mathf.CeilToInt(sides * _fraction);
        }

        //setting
        MeshFilter meshFilter = this.GetComponent<MeshFilter>();
        Mesh mesh;
        // Reading MeshFilter.mesh gives this object its own mesh copy. Clear drops the old data so
        // a changed vertex count fits the new triangles.
        mesh = meshFilter.mesh;
        if (mesh == null) {
            mesh = new Mesh();
        }
        else
            mesh.Clear();

        // Arrays are reallocated only when the segment count changes, with 2*(segments+1) vertices
        // and 6 indices per segment. The cache starts at -1, so the first call always allocates.
        if (_sidesGeneratedCache != _sidesGenerated) {
            _sidesGeneratedCache = _sidesGenerated;
            vertices = new Vector3[2 * (_sidesGenerated + 1)];
            uv = new Vector2[2 * (_sidesGenerated + 1)];
            colors = new Color[2 * (_sidesGenerated + 1)];

            tri = new int[6 * _sidesGenerated];
        }

        setRadius(vertices);

        for (int i = 0; i < vertices.Length; i++) {
            colors[i] = color;
        }

        for (int i = 0; i < _sidesGenerated + 1; i++) {
            // Each UV is the position / (2·radius) + 0.5, which maps a disc of this radius onto
            // the unit square. With radius 1, outer vertex (0,0,1) gets (0.5,1) and inner vertex
            // (0.8,0,0) gets (0.9,0.5). This runs after setRadius, so the trimmed end vertices get
            // matching UVs.
            uv[i] = new Vector2(vertices[i].x / 2 / radius + 0.5f, vertices[i].z / 2 / radius + 0.5f);
            uv[i + _sidesGenerated + 1] = new Vector2(vertices[i + _sidesGenerated + 1].x / 2 / radius + 0.5f, vertices[i + _sidesGenerated + 1].z / 2 / radius + 0.5f);
        }

        overrideDefaultUVToAtlaUVIfNeeded(ref uv);

        // Segment i forms triangles inner i, outer i, outer i+1 and inner i+1, inner i, outer i+1,
        // joining the two rows.
        for (int i = 0; i < _sidesGenerated; i++) {
            tri[6 * i] = i;
            tri[6 * i + 1] = i + _sidesGenerated + 1;
            tri[6 * i + 2] = i + _sidesGenerated + 1 + 1;

            tri[6 * i + 3] = i + 1;
            tri[6 * i + 4] = i;
            tri[6 * i + 5] = i + _sidesGenerated + 1 + 1;
        }

        // Vertices are set before triangles so the new indices are valid against the new vertex
        // count.
        mesh.MarkDynamic();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = tri;
        mesh.colors = colors;

        if (meshFilter.mesh == null) {
            meshFilter.mesh = mesh;
        }
    }
    int _sidesGeneratedCache = -1;
    /// <summary>
    /// The inner row uses indices 0..segments and the outer row the following segments+1, at angles
    /// measured from +z toward +x in steps of 2π/_sidesOfCircle. It depends on _fraction and the
    /// counts set by the last Init.
    /// </summary>
    void setRadius(Vector3[] vertices) {
        float innerRadius = m_radius - m_thickness;
        float outerRadius = m_radius;
        int sidesGeneratedAdd1 = _sidesGenerated + 1;
        for (int i = 0; i < sidesGeneratedAdd1; i++) {
            float f = Mathf.PI * 2 / _sidesOfCircle * i;
            vertices[i] = new Vector3(innerRadius * Mathf.Sin(f), 0, innerRadius * Mathf.Cos(f));
            vertices[i + _sidesGenerated + 1] = new Vector3(outerRadius * Mathf.Sin(f), 0, outerRadius * Mathf.Cos(f));
        }

        // This is the fraction of the last segment actually covered. For 8 sides and fraction 0.7:
        // 0.7 % 0.125 = 0.075, which gives 0.6, and there are ceil(5.6)=6 segments.
        float lastEdgeColorRatio = (_fraction % (1f / _sidesOfCircle)) / (1f / _sidesOfCircle);
        // At a full turn, the closing vertices stay where they are.
        if (_fraction == 1) {
            lastEdgeColorRatio = 1;
        }
        // A ratio of 0 means the arc ends exactly on a segment boundary. Otherwise the end
        // vertices move along the chord. With 0.6, they land 60% of the way from the 225° vertex
        // to the 270° vertex, near the 252° that 0.7 of a turn reaches.
        if (lastEdgeColorRatio != 0) {
            vertices[sidesGeneratedAdd1 - 1] = Vector3.Lerp(vertices[sidesGeneratedAdd1 - 2], vertices[sidesGeneratedAdd1 - 1], lastEdgeColorRatio);
            vertices[sidesGeneratedAdd1 + _sidesGenerated] = Vector3.Lerp(vertices[sidesGeneratedAdd1 - 1 + _sidesGenerated], vertices[sidesGeneratedAdd1 + _sidesGenerated], lastEdgeColorRatio);
        }
    }
}
