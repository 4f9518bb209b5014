/*
 * Builds a flat ring, or a partial ring (an arc band), in the XZ plane as a Unity mesh, and
 * rebuilds it in edit mode too. Init works out segment counts from sides or from the radius, fills
 * reused vertex, UV, color and triangle arrays, and writes them to the filter's mesh. setRadius
 * places the inner and outer vertex rows and trims the last segment to the exact fraction. The
 * property setters store a value and then either rebuild through Init or, for radius and thickness
 * with a fixed side count, only move the existing vertices.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class CGeo2D_Cricle : CGeo2D {

    [Header("CGeo2D_Cricle")]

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
            // Changes below threshold are stored but not drawn. With _radiusOld at 1, setting 1.01
            // rebuilds nothing, while a later 1.03 does.
            if (Mathf.Abs(_radiusOld -_radius) >= threshold) {
                _radiusOld = _radius;
                // When sides is 0 the segment count depends on radius, so the vertex count can
                // change and a full Init is needed. Otherwise only positions are rewritten in
                // place, and UVs, colors and triangles stay as the last Init left them.
                if (sides == 0 || meshFilter.sharedMesh == null) 
                    Init(_radius, _thickness, _fraction, _color);
                else { //Performance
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
                else {  //Performance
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
            // The clamped value is compared, so setting 1.5 after 1 changes nothing.
            if (_fractionOld != Mathf.Clamp01(value)) {
                _fraction = Mathf.Clamp01(value);
                _fractionOld = _fraction;
                // Zero hides the renderer instead of building a mesh with no segments. The next
                // nonzero value turns the renderer back on and rebuilds.
                if (_fraction == 0) {
                    meshRenderer.enabled = false;
                    return;
                }
                else {
                    meshRenderer.enabled = true;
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
            // _colorOld starts as transparent black and Init does not update it, so only this
            // setter tracks the last color.
            if (_colorOld != value) {
                _color = value;
                _colorOld = value;
                Init(_radius, _thickness, _fraction, _color);
            }
        }
    }

    void Start() {
        Init(m_radius , m_thickness, m_fraction, _color);
    }

    void Reset() {
        meshFilter = this.GetComponent<MeshFilter>();
        Init(m_radius, m_thickness, m_fraction, _color);
        if (meshRenderer != null) {
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
        }
    }
    /// <summary>
    /// Builds only while the filter field is unassigned. Once it is set, enabling the component
    /// again keeps the existing mesh.
    /// </summary>
    void OnEnable() {
        if (meshFilter == null) {
            meshFilter = this.GetComponent<MeshFilter>();
            Init(m_radius, m_thickness, m_fraction, _color);
        }
    }

    [Header("Constant Setting")]
    public MeshFilter meshFilter;
    MeshRenderer _meshRenderer;
    MeshRenderer meshRenderer {
        get {
            if (!_meshRenderer) {
                _meshRenderer = this.GetComponent<MeshRenderer>();
            }
            return _meshRenderer;
        }
    }

    Vector3[] vertices;
    Vector2[] uv;
    Color[] colors;
    int[] tri;

    float _radiusOld = 1f;
    float _thicknessOld = 0.2f;
    float _fractionOld = 0.5f;
    Color _colorOld = new Color(0f, 0f, 0f, 0f);

    /// <summary>
    /// _sidesOfCircle is the segment count for a full turn; _sidesGenerated is the number of
    /// segments actually built for the fraction.
    /// </summary>
    int _sidesGenerated = 8;
    int _sidesOfCircle = 8;
    public float threshold = 0.02f;
    /// <summary>
    /// 0 makes Init derive the count from radius; any other value fixes it.
    /// </summary>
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
            // Each segment spans the angle whose sine is 0.05/radius. For example, radius 1 gives
            // asin(0.05)≈0.05 rad and 2π/0.05≈125.7, so 125 sides; fraction 0.5 then builds
            // ceil(62.5)=63 segments.
            _sidesOfCircle = Mathf.FloorToInt(2 * Mathf.PI / Mathf.Asin(0.05f / radius));
            _sidesOfCircle = Mathf.Max(_sidesOfCircle, 3);
            _sidesGenerated = Mathf.CeilToInt(_sidesOfCircle * _fraction);
        }
        else {
            _sidesOfCircle = sides;
            // For example, sides 8 and fraction 0.3 give ceil(2.4)=3 segments, and setRadius trims
            // the last one.
            _sidesGenerated = Mathf.CeilToInt(sides * _fraction);
        }
            
        //setting
        MeshFilter meshFilter = this.GetComponent<MeshFilter>();
        Mesh mesh;
        // Reading MeshFilter.mesh gives this object its own mesh instance. Clear empties it so a
        // new vertex count does not clash with old triangle indices.
        mesh = meshFilter.mesh;
        if (mesh == null) {
            mesh = new Mesh();
        }
        else
            mesh.Clear();

        // Arrays are reused while the segment count is unchanged; the cache starts at -1, so the
        // first Init allocates. Each segment needs an inner and an outer vertex at both ends,
        // giving 2*(segments+1) vertices and 6 indices per segment.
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

        // u runs 0..1 along the arc, and v is 1 on the inner row and 0 on the outer row. With 4
        // segments, u is 0, 0.25, 0.5, 0.75 and 1.
        for (int i = 0; i < _sidesGenerated + 1; i++) {
            float f = (float)i / _sidesGenerated;
            uv[i] = new Vector2(f, 1);
            uv[i + _sidesGenerated + 1] = new Vector2(f, 0);
        }

        overrideDefaultUVToAtlaUVIfNeeded(ref uv);

        // Segment i is two triangles: inner i, outer i, outer i+1 and inner i+1, inner i, outer
        // i+1. With 4 segments, segment 0 is 0,5,6 and 1,0,6.
        for (int i = 0; i < _sidesGenerated; i++) {
            tri[6 * i ] = i;
            tri[6 * i + 1 ] = i + _sidesGenerated + 1;
            tri[6 * i + 2 ] = i + _sidesGenerated + 1 + 1;

            tri[6 * i + 3] = i + 1;
            tri[6 * i + 4] = i;
            tri[6 * i + 5] = i + _sidesGenerated + 1 + 1;
        }

        // Vertices are assigned before triangles so that the triangle indices are checked against
        // the new vertex count.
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
    /// The inner row fills indices 0..segments and the outer row the next segments+1. The angle is
    /// measured from +z toward +x in steps of 2π/_sidesOfCircle, so index 0 sits at (0,0,r). It
    /// reads the _fraction and counts left by the last Init.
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

        // This is the share of the last segment that the fraction covers. For 8 sides and fraction
        // 0.3: 0.3 % 0.125 = 0.05, and 0.05 / 0.125 = 0.4.
        float lastEdgeColorRatio = (_fraction % (1f / _sidesOfCircle)) / (1f / _sidesOfCircle);
        // A full circle keeps its closing vertices in place.
        if (_fraction == 1) {
            lastEdgeColorRatio = 1;
        }
        // A ratio of 0 means the fraction ends on a segment boundary, so nothing is trimmed.
        // Otherwise both end vertices slide along the chord from their neighbours. With 0.4, the
        // end lands 40% of the way from the 90° vertex to the 135° one, near the 108° that 0.3 of
        // a turn reaches.
        if (lastEdgeColorRatio != 0) {
            vertices[sidesGeneratedAdd1 - 1] = Vector3.Lerp(vertices[sidesGeneratedAdd1 - 2], vertices[sidesGeneratedAdd1 - 1], lastEdgeColorRatio);
            vertices[sidesGeneratedAdd1 + _sidesGenerated] = Vector3.Lerp(vertices[sidesGeneratedAdd1 - 1 + _sidesGenerated], vertices[sidesGeneratedAdd1 + _sidesGenerated], lastEdgeColorRatio);
        }
    }
}
