/*
 * Draws an arcing, camera-aware ribbon from a start point to an end point as a world-space
 * procedural mesh with two submeshes. Callers pick colours and the casting state with SetTeam and
 * the endpoints with Set. Set and every Update both run SetInner, which adjusts the origin,
 * derives the arc height and segment count, and calls SetMesh. SetMesh rebuilds vertices, colours,
 * two UV sets and triangles into reused arrays on every call. Update also advances a horizontal UV
 * offset so the texture scrolls along the ribbon.
 */
using System;
using System.Linq;
using UnityEngine;



/// <summary>
/// ExecuteInEditMode makes Update, and so the mesh rebuild, run in the editor as well.
/// </summary>
[ExecuteInEditMode]
public class CB_ANVComponent_CastLine : MonoBehaviour
{
	public MeshFilter meshFilter;
	public MeshRenderer meshRend;

	public Material[] Friendly;
	public Material[] Enemy;

	/// <summary>
	/// SetInner overwrites this on every call, so the inspector value only lasts until Set or
	/// Update runs.
	/// </summary>
	public int _segment = 10;

	/// <summary>
	/// Half-widths at the start and end of the ribbon. Each vertex pair sits at plus and minus this
	/// distance from the centre line, lerped per segment.
	/// </summary>
	public float _tickness1 = 1f;
	public float _tickness2 = 1f;

	/// <summary>
	/// SetInner recomputes this as half the path length, clamped to [0.6, 1.4]. It scales the curve
	/// from getHeight.
	/// </summary>
	public float _height = 1f;

	/// <summary>
	/// At 0 the ribbon's width stays in the horizontal plane; at 1 it turns fully toward the
	/// camera.
	/// </summary>
	[Range(0, 1)]
	public float _facecamfraction;

	public Vector3 start;
	public Vector3 end;

	/// <summary>
	/// uvOffset picks the V band (0 or 0.5, set by SetTeam). uvoffsetX scrolls U and is rewritten
	/// every Update.
	/// </summary>
	public float uvOffset;
	public float uvoffsetX;


	public Color ColorStartFriendly;
	public Color ColorEndFriendly;
	public Color ColorStartEnemy;
	public Color ColorEndEnemy;

	/// <summary>
	/// The active colour pair, copied from the friendly or enemy pair by SetTeam.
	/// </summary>
	public Color ColorStart;
	public Color ColorEnd;

	void Start()
	{
	}

	/// <summary>
	/// Player1 gets the friendly colours and any other team the enemy ones. While casting, the
	/// texture's upper V half is used.
	/// </summary>
	public void SetTeam(EB_Team team, bool casting)
	{
		if (team == EB_Team.Player1)
		{
			ColorStart = ColorStartFriendly;
			ColorEnd = ColorEndFriendly;
		}
		else
		{
			ColorStart = ColorStartEnemy;
			ColorEnd = ColorEndEnemy;
		}


		if (casting)
		{
			uvOffset = 0.5f;
		}
		else
		{
			uvOffset = 0;
		}
	}

	public void Set(Vector3 origin, Vector3 target)
	{
		start = origin;
		end = target;
		SetInner(origin, target);
	}

	/// <summary>
	/// Moves the origin 0.1 toward the target and lifts it 0.8, then derives height and segment
	/// count from the moved origin. Example: a 10-unit path gives height clamp(5) = 1.4 and
	/// _segment = (int)(20 × 12.8) = 256. The height is at least 0.6, so _segment is never below
	/// 24.
	/// </summary>
	private void SetInner(Vector3 origin, Vector3 target)
	{
		var t = transform;
		origin = origin + ((target - origin).normalized) * 0.1f;
		origin = origin + new Vector3(0, 0.8f, 0);


		_height = (target - origin).magnitude * 0.5f;
		_height = Mathf.Clamp(_height, 0.6f, 1.4f);
		// The transform is reset to the world origin with no rotation so that the world-space
		// positions built by SetMesh are drawn where they were computed.
		t.eulerAngles = Vector3.zero;
		t.position = Vector3.zero;
		_segment = (int)(20 * (Vector3.Distance(origin, target) + _height * 2));

		SetMesh(origin, target);
	}

	private void Update()
	{
		// Negative fractional part of the level time, so U shifts smoothly and wraps every second.
		uvoffsetX = -Time.timeSinceLevelLoad % 1;
		SetInner(start, end);
	}

	/// <summary>
	/// Cubic over p = x / length. It is 0 at p = 0, about 0.005 at p = 1, and peaks near 1.02 at p
	/// ≈ 0.43, then is scaled by _height. When x is past length, as for pos3 on the last segment,
	/// the curve continues beyond the end.
	/// </summary>
	private float getHeight(float x, float length)
	{
		float p = x / length;
		float y = 2.57309f * (p * p * p) - 7.83835f * (p * p) + 5.26988f * p;
        
		return y * _height;
	}

	private void SetMesh(Vector3 start, Vector3 end)
	{
		// The camera position is needed to turn each vertex pair toward the view.
		var camPos = CSingleton<CB_Camera>.Instance.mainCamera.transform.position;


		Mesh TargetMesh = null;
		if (meshFilter.mesh != null)
		{
			meshFilter.mesh.Clear();
			TargetMesh = meshFilter.mesh;
		}
		else
		{
			TargetMesh = new Mesh();
		}

		// Arrays are reallocated only when the segment count changes. _segmentCache starts at -1,
		// so the first call allocates. Each segment owns four unshared vertices.
		if (_segmentCache != _segment)
		{
			_segmentCache = _segment;
			vertex = new Vector3[_segment * 4 + 4];
			colors = new Color[_segment * 4 + 4];
			uvs = new Vector2[_segment * 4 + 4];
			uvs2 = new Vector2[_segment * 4 + 4];
			triangles1 = new int[3 * _segment + 6];
			triangles2 = new int[3 * _segment + 6];
		}


		float distance = (end - start).magnitude;
		float divideLen = distance / _segment;

		var segmentNormal = (end - start).normalized;
		// Horizontal perpendicular to the path, (z, 0, -x) of its direction.
		var normalUp = new Vector3(1, 0, 0);
		normalUp.x = segmentNormal.z;
		normalUp.z = -segmentNormal.x;

		// Start of the tail fade: 1 - 1/distance, but never below 0.8. With distance 10 this is
		// 0.9, so with 256 segments the fade starts at segment 230.
		var asymptotic = 0.8f;
		asymptotic = 1 - (1 / (distance));
		asymptotic = Mathf.Max(asymptotic, 0.8f);
		var intAsymptotic = (int)(_segment * asymptotic);

		// Head fade fraction, 0.05/distance clamped to [0.05, 0.15]. For any distance of 1 or more
		// this is 0.05; with 256 segments the fade-in covers segments 0 to 12. Since _segment ≥
		// 24, intAsymptoticFront is at least 1.
		var asymptoticFront = 0.1f;
		asymptoticFront = 0.05f / (distance);
		asymptoticFront = Mathf.Clamp(asymptoticFront, 0.05f, 0.15f);
		var intAsymptoticFront = (int)(_segment * asymptoticFront);

		var uvScale = 1.0f;
		// U spans distance plus twice the height, so the texture repeats more on longer, higher
		// arcs instead of stretching.
		uvScale = distance + _height * 2;

		for (int i = 0; i < _segment; i++)
		{
			float ticknessLerp = Mathf.Lerp(_tickness1, _tickness2, i / (float)_segment);

			var pos1 = start + (segmentNormal * i * divideLen) + new Vector3(0, getHeight(i, _segment), 0);
			var pos2 = start + (segmentNormal * (i + 1) * divideLen) + new Vector3(0, getHeight(i + 1, _segment), 0);
			var pos3 = start + (segmentNormal * (i + 2) * divideLen) + new Vector3(0, getHeight(i + 2, _segment), 0);


			var eyesight = (pos2 - pos1).normalized;
			var nextSight = (pos3 - pos2).normalized;

			var camDir = (camPos - pos1).normalized;

			// The view direction crossed with the segment direction gives a sideways vector
			// perpendicular to both. Offsetting along it faces the ribbon to the camera.
			camDir = Vector3.Cross(camDir, eyesight).normalized;




			var outPoint = Vector3.Lerp(normalUp, camDir, _facecamfraction).normalized;
			vertex[4 * i] = pos1 + outPoint * ticknessLerp;
			vertex[4 * i + 1] = pos1 - outPoint * ticknessLerp;

			var uv = i / (float)_segment;
			var nextUV = 0.9f + uv * (0.1f);

			var alpha = 1.0f;
			// The tail fade falls linearly toward 0 at the end. At segment 240 of 256, with the
			// fade starting at 230, alpha = 1 - 10/25.6 ≈ 0.61. The head fade rises from 0 at
			// segment 0.
			if (i >= intAsymptotic)
			{
				alpha = 1 - ((i - intAsymptotic) / ((1 - asymptotic) * _segment));
			}
			else if (i <= intAsymptoticFront)
			{
				alpha = i / (float)intAsymptoticFront;
			}

			// The colour reaches ColorEnd where the tail fade begins; Color.Lerp clamps beyond
			// that.
			var frontLerp = Color.Lerp(ColorStart, ColorEnd, uv / asymptotic);
			frontLerp.a = alpha;

			colors[4 * i] = frontLerp;
			colors[4 * i + 1] = frontLerp;

			// V runs from 0 to 0.5 across the width, shifted by uvOffset.
			uvs[4 * i] = new Vector2(uvScale * uv + uvoffsetX, 0 + uvOffset);
			uvs[4 * i + 1] = new Vector2(uvScale * uv + uvoffsetX, 0.5f + uvOffset);

			// uvs2.x holds 1 - alpha inside the faded head and tail and 0 elsewhere. V is 0 and 1
			// across the width.
			if (i >= intAsymptotic || i <= intAsymptoticFront)
			{
				uvs2[4 * i] = new Vector2(1.0f - alpha, 0);
				uvs2[4 * i + 1] = new Vector2(1.0f - alpha, 1);
			}
			else
			{
				uvs2[4 * i] = new Vector2(0, 0);
				uvs2[4 * i + 1] = new Vector2(0, 1);
			}



			//next
			var camDir2 = (camPos - pos2).normalized;
			// The far end uses the next segment's direction, which matches the side direction the
			// next segment computes at this same point.
			camDir2 = Vector3.Cross(camDir2, nextSight).normalized;


			var outPoint2 = Vector3.Lerp(normalUp, camDir2, _facecamfraction).normalized;
			vertex[4 * i + 2] = pos2 + outPoint2 * ticknessLerp;
			vertex[4 * i + 3] = pos2 - outPoint2 * ticknessLerp;

			var uv2 = (i + 1) / (float)_segment;
			var nextUV2 = 0.9f + uv * (0.1f);


			var alpha2 = 1.0f;
			if (i + 1 >= intAsymptotic)
			{
				alpha2 = 1 - ((i + 1 - intAsymptotic) / ((1 - asymptotic) * _segment));
			}
			else if (i + 1 <= intAsymptoticFront)
			{
				alpha2 = (i + 1) / (float)intAsymptoticFront;
			}

			var frontLerp2 = Color.Lerp(ColorStart, ColorEnd, uv2 / asymptotic);
			frontLerp2.a = alpha2;
			colors[4 * i + 2] = frontLerp2;
			colors[4 * i + 3] = frontLerp2;

			uvs[4 * i + 2] = new Vector2(uvScale * uv2 + uvoffsetX, 0 + uvOffset);
			uvs[4 * i + 3] = new Vector2(uvScale * uv2 + uvoffsetX, 0.5f + uvOffset);

			if (i + 1 >= intAsymptotic || i + 1 <= intAsymptoticFront)
			{
				uvs2[4 * i + 2] = new Vector2(1.0f - alpha2, 0);
				uvs2[4 * i + 3] = new Vector2(1.0f - alpha2, 1);
			}
			else
			{
				uvs2[4 * i + 2] = new Vector2(0, 0);
				uvs2[4 * i + 3] = new Vector2(0, 1);
			}
		}

		TargetMesh.MarkDynamic();
		TargetMesh.vertices = vertex;
		TargetMesh.colors = colors;
		TargetMesh.uv = uvs;
		TargetMesh.uv2 = uvs2;

		// The first half of the segments goes to submesh 0 and the rest to submesh 1, so the
		// renderer can draw each half with its own material. Each segment forms triangles (0,1,2)
		// and (2,1,3) from its four vertices.
		for (int i = 0; i < _segment / 2; i++)
		{
			triangles1[6 * i + 0] = 4 * i + 0;
			triangles1[6 * i + 1] = 4 * i + 1;
			triangles1[6 * i + 2] = 4 * i + 2;

			triangles1[6 * i + 3] = 4 * i + 2;
			triangles1[6 * i + 4] = 4 * i + 1;
			triangles1[6 * i + 5] = 4 * i + 3;
		}
		for (int i = _segment / 2; i < _segment; i++)
		{
			var index = i - _segment / 2;
			triangles2[6 * (index) + 0] = 4 * i + 0;
			triangles2[6 * (index) + 1] = 4 * i + 1;
			triangles2[6 * (index) + 2] = 4 * i + 2;

			triangles2[6 * (index) + 3] = 4 * i + 2;
			triangles2[6 * (index) + 4] = 4 * i + 1;
			triangles2[6 * (index) + 5] = 4 * i + 3;
		}

		TargetMesh.subMeshCount = 2;
		TargetMesh.SetTriangles(triangles1, 0);
		TargetMesh.SetTriangles(triangles2, 1);

		// A newly created mesh is attached only when the filter had none.
		if (meshFilter.mesh == null)
		{
			meshFilter.mesh = TargetMesh;
		}

	}

	/// <summary>
	/// Reused buffers, valid for the segment count held in _segmentCache.
	/// </summary>
	private int _segmentCache = -1;
	Vector3[] vertex;
	Color[] colors;
	Vector2[] uvs;
	Vector2[] uvs2;
	int[] triangles1;
	int[] triangles2;
}
