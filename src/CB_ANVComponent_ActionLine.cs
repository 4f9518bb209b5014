/*
 * Builds a ribbon mesh between two world points, either lying flat or bent into an arc above the
 * ground, and rebuilds it every frame, including in the editor. Set and the per-frame Update both
 * pass the endpoints to SetInner, which derives the arc height and segment count and then calls
 * SetMesh. SetMesh samples points along the path with the curve helpers, gives each segment its
 * own quad of four vertices with a colour fade and scrolling UVs, and splits the quads between two
 * submeshes. CB_ANVComponent_ActionLineSet also calls the helpers to place its pointer on the same
 * curve.
 */
using UnityEngine;


[ExecuteInEditMode]
public class CB_ANVComponent_ActionLine : MonoBehaviour
{
	public MeshFilter meshFilter;
	/// <summary>
	/// SetInner recomputes this from the endpoint distance, so a value typed in the Inspector is
	/// overwritten on the next Update.
	/// </summary>
	public int _segment = 10;
	/// <summary>
	/// Half-widths at the start and end. SetMesh lerps between them per segment and offsets each
	/// side of the centre line by that amount.
	/// </summary>
	public float _tickness1 = 1;
	public float _tickness2 = 1;
	public float _height = 1;
	public float _heightMultipler = 1;
	/// <summary>
	/// Set in SetMesh: 4 per world unit when flat, otherwise 8 times the square root of the arc
	/// length, and never below 5.
	/// </summary>
	public float _uvtimes;
	public float _offset = 1;
	public float _offsetSpeed = 1;

	public bool _flat = false;
	[Range (0, 1)]
	public float _facecamfraction = 0;

	/// <summary>
	/// Segment count the arrays were last sized for. The initial -1 forces allocation on the first
	/// SetMesh.
	/// </summary>
	int _segmentCache = -1;

	public Vector3 start;
	public Vector3 end;

	public bool shodow = false;

	Vector3[] vertex;
	Color[] colors;
	Vector2[] uvs;
	Vector2[] uvs2;
	int[] triangles1;
	int[] triangles2;

	void Start ()
	{
	}


	public void Set(Vector3 origin,Vector3 target)
	{
		SetInner(origin,target);
	}

	public void Update ()
	{
		// The offset wraps into [0,1), so with _offsetSpeed 1 the UVs shift by one unit per
		// second.
		_offset = _offsetSpeed * Time.timeSinceLevelLoad;
		_offset = _offset % 1;
		// Rebuilds from the stored endpoints every frame, so the line keeps following the last Set
		// values.
		SetInner(start, end);
	}

	void SetInner(Vector3 origin,Vector3 target)
	{
		// Vertices are written in world coordinates, so the object is pinned at the origin with no
		// rotation.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;

		start = origin;
		end = target;
		if (_flat == false)
		{
			// Arc height is half the span, clamped to 0.6–1.4, then scaled. A flat line uses the
			// multiplier alone, which then only affects the segment count.
			_height = (target - origin).magnitude * 0.5f;
			_height = Mathf.Clamp (_height, 0.6f, 1.4f) * _heightMultipler;
		}
		else
		{
			_height = _heightMultipler;
		}
		// For example, a span of 4 with multiplier 1 gives height 1.4 and (int)(10 * 6.8) = 68
		// segments. Identical endpoints still give 12 segments when arced.
		_segment = (int)(10 * (Vector3.Distance(origin,target) + _height * 2.0f));

		SetMesh ();
	}

	/// <summary>
	/// Cubic in t = x / length, scaled by _height. It gives 0 at t = 0 and about 0.005 at t = 1, so
	/// both ends sit near endpoint level.
	/// </summary>
	public float getHeight (float x, float length)
	{
		if (_flat) {
			return 0;
		}
		float lengthx = x / length;
		float outy = 2.57309f * lengthx * lengthx * lengthx - 7.83835f * lengthx * lengthx + 5.26988f * lengthx;
		return outy * _height;
	}

	/// <summary>
	/// At x / length = 1 the cubic divided by its constant is about 1.0, and it does not depend on
	/// _height.
	/// </summary>
	public float getArcLength (float x, float length)
	{
		if (_flat) {
			return length;
		}
		float lengthx = x / length;
		float outy = 4.46199f * lengthx * lengthx * lengthx - 7.07094f * lengthx * lengthx + 4.99141f * lengthx  - 3.41758e-05f;
		return outy / 2.3824255f;
	}

	/// <summary>
	/// Maps a sample index to a fraction of the span: about 0 at the start and about 1.0 at the
	/// end, with uneven spacing between. Flat lines use plain x / length.
	/// </summary>
	public float getSameArcLengthForXDir (float x, float length)
	{
		if (_flat) {
			return x / length;
		}
		float lengthx = x / length;
		float outy = -1.55699f * lengthx * lengthx * lengthx + 2.53906f * lengthx * lengthx - 0.0212583f * lengthx  - 0.00230845f;
		return outy / 0.95850337f;
	}

	public void SetMesh()
	{
		Vector3 campos = CSingleton<CB_Camera>.Instance.mainCamera.transform.position;
		Mesh mesh = meshFilter.mesh;
		if (mesh == null) {
			mesh = new Mesh ();
		}
		mesh.Clear ();

		// Each segment owns four vertices. The index arrays have room for the quads each submesh
		// receives below.
		if (_segmentCache != _segment) {
			_segmentCache = _segment;
			vertex = new Vector3[_segment * 4 + 4];
			colors = new Color[_segment * 4 + 4];
			uvs = new Vector2[_segment * 4 + 4];
			uvs2 = new Vector2[_segment * 4 + 4];
			triangles1 = new int[3 * _segment + 6];
			triangles2 = new int[3 * _segment + 6];
		}
		float length = (end - start).magnitude;
		float alllength = length / (float)_segment;

		Vector3 dir = (end - start).normalized;
		// Horizontal side vector perpendicular to the line, (dir.z, 0, -dir.x); y stays 0 from the
		// initial value.
		Vector3 up = new Vector3 (1, 0, 0);
		up.x = dir.z;
		up.z = -dir.x;
		float arclength = getArcLength (_segment, _segment) * length;
		if (_flat) {
			_uvtimes = 4 * length;
		} else {
			_uvtimes = 8 * Mathf.Pow (arclength, 0.5f);
			_uvtimes = Mathf.Max (new float[]{ _uvtimes, 5, _uvtimes });
		}

		float fadeoutLength = 0.2f;
		// Segments at each end that fade; for example, 68 segments give 13.
		int fadeoutSegment = (int)(_segment * fadeoutLength);

		for (int i = 0; i < _segment; i++) {
			float tlerp = Mathf.Lerp (_tickness1, _tickness2, (float)i / (float)_segment);
			float x1 = getSameArcLengthForXDir (i, _segment);
			float x2 = getSameArcLengthForXDir (i + 1, _segment);
			// x3 can lie past the end index and is used only for the second edge's tangent.
			float x3 = getSameArcLengthForXDir (i + 2, _segment);
			Vector3 p1 = start + dir * x1 * length + new Vector3 (0, getHeight (x1, 1), 0);
			Vector3 p2 = start + dir * x2 * length + new Vector3 (0, getHeight (x2, 1), 0);
			Vector3 p3 = start + dir * x3 * length + new Vector3 (0, getHeight (x3, 1), 0);

			float cs = (float)i / (float)_segment;
			float ce = (float)(i + 1) / (float)_segment;

			float xs = 0.9f + cs * 0.1f;
			float xe = 0.9f + ce * 0.1f;

			float yscs = _uvtimes * cs;
			float yece = _uvtimes * ce;

			float fade1 = 1;
			// Alpha ramps down at both ends. With 68 segments and 13 fade segments, i = 60 gives
			// 8/13 and i = 5 gives 5/13.
			if (i >= (_segment - fadeoutSegment)) {
				fade1 = (float)(_segment - i) / (float)fadeoutSegment;
			} else if (i <= fadeoutSegment) {
				fade1 = (float)i / (float)fadeoutSegment;
			}

			float fade2 = 1;
			if (i + 1 >= (_segment - fadeoutSegment)) {
				fade2 = (float)(_segment - (i + 1)) / (float)fadeoutSegment;
			} else if (i + 1 <= fadeoutSegment) {
				fade2 = (float)(i + 1) / (float)fadeoutSegment;
			}

			Vector3 tangent = (p2 - p1).normalized;
			Vector3 tangent2 = (p3 - p2).normalized;
			
			Vector3 towardCam = (campos - p1).normalized;
			// Side vector perpendicular to both the view ray and the tangent, so the ribbon can
			// face the camera.
			towardCam = Vector3.Cross (towardCam,tangent).normalized;
			Vector3 ep1 = Vector3.Lerp (up, towardCam, _facecamfraction).normalized;
			vertex [i * 4] = p1 + ep1 * tlerp;
			vertex [i * 4 + 1] = p1 - ep1 * tlerp;
			colors [i * 4] = new Color (xs, xs, xs, fade1);
			colors [i * 4 + 1] = new Color (xs, xs, xs, fade1);
			// U runs along the line and scrolls with _offset, and V spans the width from 0 to 1.
			// uv2.x carries 1 - fade.
			uvs [i * 4] = new Vector2 (yscs - _offset, 0);
			uvs [i * 4 + 1] = new Vector2 (yscs - _offset, 1);
			uvs2 [i * 4] = new Vector2 (1 - fade1, 0);
			uvs2 [i * 4 + 1] =new Vector2 (1 - fade1, 1);

			Vector3 towardCam2 = (campos - p2).normalized;
			towardCam2 = Vector3.Cross (towardCam2, tangent2).normalized;
			Vector3 ep2 = Vector3.Lerp (up, towardCam2, _facecamfraction).normalized;
			vertex [i * 4 + 2] = p2 + ep2 * tlerp;
			vertex [i * 4 + 3] = p2 - ep2 * tlerp;
			colors [i * 4 + 2] = new Color (xe, xe, xe, fade2);
			colors [i * 4 + 3] = new Color (xe, xe, xe, fade2);
			uvs [i * 4 + 2] = new Vector2 (yece - _offset, 0);
			uvs [i * 4 + 3] = new Vector2 (yece - _offset, 1);
			uvs2 [i * 4 + 2] = new Vector2 (1 - fade2, 0);
			uvs2 [i * 4 + 3] =new Vector2 (1 - fade2, 1);
		}



		mesh.MarkDynamic ();
		mesh.vertices = vertex;
		mesh.colors = colors;
		mesh.uv = uvs;
		mesh.uv2 = uvs2;

		// The first half of the quads go to submesh 0 and the rest to submesh 1. Each quad is two
		// triangles sharing the edge between its vertices 1 and 2.
		for (int i = 0; i < _segment / 2; i++) {
			triangles1 [i * 6] = i * 4;
			triangles1 [i * 6 + 1] = i * 4 + 1;
			triangles1 [i * 6 + 2] = i * 4 + 2;
			triangles1 [i * 6 + 3] = i * 4 + 2;
			triangles1 [i * 6 + 4] = i * 4 + 1;
			triangles1 [i * 6 + 5] = i * 4 + 3;
		}

		for (int i = _segment / 2; i < _segment; i++) {
			int j = i - _segment / 2;
			triangles2 [j * 6] = i * 4;
			triangles2 [j * 6 + 1] = i * 4 + 1;
			triangles2 [j * 6 + 2] = i * 4 + 2;
			triangles2 [j * 6 + 3] = i * 4 + 2;
			triangles2 [j * 6 + 4] = i * 4 + 1;
			triangles2 [j * 6 + 5] = i * 4 + 3;
		}



		mesh.subMeshCount = 2;
		mesh.SetTriangles (triangles1,0);
		mesh.SetTriangles (triangles2,1);
		if (meshFilter.mesh == null)
		{
			meshFilter.mesh = mesh;
		}
	}
}
