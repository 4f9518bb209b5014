/*
 * Builds three procedural meshes that together draw an arched, tapering movement arrow between two
 * world points: a filled body strip, a pair of thin edge strips along its sides, and an arrow head
 * with an outline. Set moves the transform to the origin with no rotation, so world coordinates
 * can be written straight into the vertices. It then stores a normalized length in _length and
 * calls SetMesh, which shortens the body by a head length and fills the mesh of each MeshFilter.
 * getHeight and getWidth are shared by every builder, and getWidth reads _length, so Set has to
 * run before SetMesh.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
public class CB_ANVComponent_MovementArrow : MonoBehaviour
{
	/// <summary>
	/// SetMesh reads the mesh of all three filters. This one receives the body strip and is filled
	/// from this object by Reset, meshFilterArrow gets the head and meshFilterLine gets the edge
	/// strips.
	/// </summary>
	public MeshFilter meshFilter;
	public MeshFilter meshFilterArrow;
	public MeshFilter meshFilterLine;


	/// <summary>
	/// Number of quads along each strip. Every strip allocates four vertices per segment, plus four
	/// more.
	/// </summary>
	public int _segment = 10;
	/// <summary>
	/// Scales the cubic arch from getHeight, so the peak height is about 1.02 times this value.
	/// </summary>
	public float _height = 1;
	/// <summary>
	/// getWidth blends these with s = 1 - i/_segment, so _tickness2 applies at the start of a strip
	/// and _tickness1 at its end.
	/// </summary>
	public float _tickness1 = 1;
	public float _tickness2 = 1;

	[Header("Setting")]
	[Range (0f, 1f)]
	public float _ShortWidth = 1;

	[Range (0f, 1f)]
	public float _LongWidth = 1;

	/// <summary>
	/// Divisor that turns world distance into _length and into the factor used for the head's size
	/// and width lerps.
	/// </summary>
	public float _LengthFactor = 1;

	public Vector3 _start;
	public Vector3 _end;
	/// <summary>
	/// Normalized length (distance / _LengthFactor). getWidth uses it to pick the short or long
	/// width profile.
	/// </summary>
	private float _length;
	/// <summary>
	/// Extra sideways spread of the head's barbs, lerped by the clamped widthFactor in drawArrow.
	/// </summary>
	public float ArrowWidthMax = 1;
	public float ArrowWidthMin;

	/// <summary>
	/// World length cut from the end of the body for the head, lerped in SetMesh by
	/// length/_LengthFactor. Mathf.Lerp clamps that factor to 0..1.
	/// </summary>
	public float ArrowLengthMax = 1f;
	public float ArrowLengthMin;
	/// <summary>
	/// Half-width of the edge strips and of the head outline.
	/// </summary>
	public float _smallLineWidth = 0.05f;

	public Color ColorStartFriendly;
	public Color ColorEndFriendly;
	public Color ColorStartEnemy;
	public Color ColorEndEnemy;
	/// <summary>
	/// The pair that drawLineLine and drawArrow interpolate to colour the edge strips and the
	/// outline.
	/// </summary>
	public Color ColorStart;
	public Color ColorEnd;

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor. It binds the body
	/// filter to this object.
	/// </summary>
	private void Reset ()
	{
		meshFilter = GetComponent<MeshFilter>();
	}
	
	void Start ()
	{

	}

	/// <summary>
	/// Example: from (0,0,0) to (3,0,4) with _LengthFactor 5 gives _length 1, which selects the
	/// fully tapered long profile.
	/// </summary>
	public void Set (Vector3 start, Vector3 end)
	{
		this.transform.position = Vector3.zero;
		this.transform.rotation = Quaternion.identity;

		// _length is assigned before SetMesh because getWidth reads it while the meshes are built.
		_length = (start - end).magnitude / _LengthFactor;

		SetMesh (start, end);
	}
	
	
	/// <summary>
	/// u runs 0..1 along the strip. The cubic gives 0 at u = 0 and about 0.005 at u = 1, with a
	/// peak near 1.02 around u = 0.43. The line therefore arches up and comes back almost to ground
	/// level.
	/// </summary>
	float getHeight (float x, float length)
	{
		float u = (x / length);
		float m = (2.57309f * u * u * u - 7.83835f * u * u + 5.26988f * u);
		return m * _height;
	}

	/// <summary>
	/// s falls from 1 at the strip start to 0 at its end. Below _length 0.5 the width lerps from
	/// widthMin toward 1 as _length rises. From 0.5 up it lerps from 1 toward widthFlow, reaching
	/// it at _length 1. Example: _LongWidth 1 and _length 1 at the midpoint (s = 0.5) give
	/// widthFlow 0.25, which is multiplied by the thickness halfway between the two ends.
	/// </summary>
	float getWidth (float i, float length)
	{
		float s = 1f - (float)i / (float)length;

		float widthMin = _ShortWidth * (1f - s) + 1;
		float widthMax = 1f;
		float widthFlow = _LongWidth * s * s + (1 - _LongWidth);

		float length_width = 0;
		if (_length < 0.5f) {	
			length_width = Mathf.Lerp (widthMin, widthMax, Mathf.Clamp01 (_length * 2f));
		} else {
			length_width = Mathf.Lerp (widthMax, widthFlow, Mathf.Clamp01 ((_length - 0.5f) * 2f));	
		}
		return length_width * Mathf.Lerp (_tickness1, _tickness2, s);

	}

	/// <summary>
	/// Each segment gets four vertices of its own, two at step i and two at step i+1, so vertices
	/// are not shared between quads. The four spare entries at the end stay at their default
	/// values.
	/// </summary>
	private void drawLine (Mesh mesh, int submesh, Vector3 start, Vector3 end)
	{
		Vector3[] verts = new Vector3[_segment * 4 + 4];
		Color[] colors = new Color[_segment * 4 + 4];
		Vector2[] uvs = new Vector2[_segment * 4 + 4];
		Vector2[] uvs2 = new Vector2[_segment * 4 + 4];
		
		float length = (end - start).magnitude;
		float segmentLength = length / (float)_segment;
		Vector3 direction = (end - start).normalized;
		// Rotating direction by 90 degrees in the XZ plane, as (z, 0, -x), gives the horizontal
		// perpendicular along which the strip is widened.
		Vector3 dirToUp = new Vector3 (1f, 0f, 0f);
		dirToUp.x = direction.z;
		dirToUp.z = -direction.x;
		// left is the fraction of the strip, from its start, that stays transparent. Normally this
		// covers 0.4 world units. Under length 0.5 it becomes length/0.5 × 0.8, and both formulas
		// give 0.8 at exactly 0.5. Example: length 4 gives left 0.1, and with 10 segments
		// leftSegment is 1, so vertices at steps 0 and 1 get alpha 0.
		float left = 0.4f/length;
		if(length < 0.5f)
		{
			
			left = length/0.5f* (0.8f);
			
			
		}
		
		float leftSegment = left * _segment;
		
		for (int i = 0; i < _segment; i++) {
			float eachAlpha = 1f;
			float nextAlpha = 1f;
			
			
			float eachPercent = (float)i/(float)_segment;
			float nextPercent = (float)(i+1)/(float)_segment;
			
			
			if(i <= leftSegment )
			{
				eachAlpha = 0;
			}
			
			if(i + 1<= leftSegment )
			{
				nextAlpha = 0;
			}
			
			float eachWidth = getWidth (i, _segment);
			float nextWidth = getWidth (i + 1, _segment);
			
			// Each point sits on the straight start-to-end line and is lifted by the arch at its
			// step.
			Vector3 linePointCur = start + direction * (float)i * segmentLength + new Vector3 (0, getHeight (i, _segment), 0);
			Vector3 linePointNxt = start + direction * (float)(i + 1) * segmentLength + new Vector3 (0, getHeight (i + 1, _segment), 0);
			Vector3 linePointNtNxt = start + direction * (float)(i + 2) * segmentLength + new Vector3 (0, getHeight (i + 2, _segment), 0);
			
			Vector3 directionHeight = (linePointNxt - linePointCur).normalized;
			Vector3 directionHeightNxt = (linePointNtNxt - linePointNxt).normalized;
			
			Vector3 bottom = dirToUp;
			
			
			// The pair at each step lies at ±width along the perpendicular.
			verts [4 * i] = linePointCur + bottom * eachWidth;
			verts [4 * i + 1] = linePointCur - bottom * eachWidth;
			
			
			colors [4 * i] = new Color (1, 1, 1, eachAlpha);
			colors [4 * i + 1] = new Color (1, 1, 1, eachAlpha);
			
			
			// uv runs 0..1 along the strip and 0/1 across it. uv2.x is 1 at the start, reaches 0
			// where the transparent part ends, and is negative beyond that.
			uvs [4 * i] = new Vector2 (eachPercent, 0);
			uvs [4 * i + 1] = new Vector2 (eachPercent, 1);
			
			uvs2 [4 * i] = new Vector2 (1f - eachPercent/left,0);
			uvs2 [4 * i + 1] = new Vector2 (1f - eachPercent/left,1);
			
			Vector3 bottomNxt = dirToUp;
			
			verts [4 * i + 2] = linePointNxt + bottomNxt * nextWidth;
			verts [4 * i + 3] = linePointNxt - bottomNxt * nextWidth;
			
			
			colors [4 * i + 2] = new Color (1, 1, 1, nextAlpha);
			colors [4 * i + 3] = new Color (1, 1, 1, nextAlpha);
			
			
			uvs [4 * i + 2] = new Vector2 (nextPercent, 0);
			uvs [4 * i + 3] = new Vector2 (nextPercent, 1);
			
			uvs2 [4 * i + 2] = new Vector2 (1f - nextPercent/left,0);
			uvs2 [4 * i + 3] = new Vector2 (1f - nextPercent/left,1);
			
		}
		
		mesh.vertices = verts;
		mesh.colors = colors;
		mesh.uv = uvs;
		mesh.uv2 = uvs2;
		
		
		// Each quad becomes two triangles, (4i, 4i+1, 4i+2) and (4i+2, 4i+1, 4i+3).
		int[] tris = new int[6 * _segment + 6];
		
		for (int i = 0; i < _segment; i++) {
			tris [6 * i] = 4 * i; // #0  #3
			tris [6 * i + 1] = 4 * i + 1;// #1   #4
			tris [6 * i + 2] = 4 * i + 2;// #2   #5 
			
			tris [6 * i + 3] = 4 * i + 2;// #3  #0
			tris [6 * i + 4] = 4 * i + 1; //#4  #1
			tris [6 * i + 5] = 4 * i + 3;//#5  #2
			
		}
		mesh.SetTriangles (tris, submesh);
	}

	/// <summary>
	/// Builds two thin strips of half-width _smallLineWidth centred on the body's edges. Block j =
	/// 0 lies on the +perpendicular side and block j = 1 on the −perpendicular side. Block j starts
	/// at vertex x = j × (_segment × 4 + 4).
	/// </summary>
	private void drawLineLine (Mesh mesh, int submesh, Vector3 start, Vector3 end, float colorpercent)
	{
		Vector3[] verts = new Vector3[(2 * _segment * 4 + 4) + 4];
		Color[] colors = new Color[(2 * _segment * 4 + 4) + 4];
		Vector2[] uvs = new Vector2[(2 * _segment * 4 + 4) + 4];
		Vector2[] uvs2 = new Vector2[(2 * _segment * 4 + 4) + 4];
		
		float length = (end - start).magnitude;
		float segmentLength = length / (float)_segment;
		Vector3 direction = (end - start).normalized;
		Vector3 dirToUp = new Vector3 (1f, 0f, 0f);
		dirToUp.x = direction.z;
		dirToUp.z = -direction.x;
		
		
		// u is scaled by the world length so the texture repeats once per unit.
		float repeatLength = 1f * (length) ;
		float repeatstart = - ( length * length / 2f );
		
		repeatstart = repeatstart % 1f; 
		int x = 0;
		for (int j = 0; j < 2; j++)
		{
			x  = j * (_segment * 4 + 4) ;
			
			// The outer strips fade in over 0.25 and 0.3 world units. Unlike drawLine, there is no
			// short-length adjustment here.
			float left = 0.25f/length;
			
			if(j == 1)
				left = 0.3f/length;
			
			float leftSegment = left * _segment;
			// The phase is recomputed for each block. C# % keeps the sign, so length 3 gives -4.5
			// % 1 = -0.5, and block 1 then adds 1/3 so the two strips' patterns are offset.
			repeatstart = - ( length * length / 2f );
			repeatstart = repeatstart % 1f + (float)j/3f;	
			for (int i = 0; i < _segment; i++) {
				float eachAlpha = 1f;
				float nextAlpha = 1f;
				
				
				float eachPercent = (float)i/(float)_segment;
				float nextPercent = (float)(i+1)/(float)_segment;
				
				
				if(i <= leftSegment )
				{
					eachAlpha = 0;
				}
				
				if(i + 1<= leftSegment )
				{
					nextAlpha = 0;
				}
				
				float eachWidth = getWidth (i, _segment);
				float nextWidth = getWidth (i + 1, _segment);
				
				Vector3 linePointCur = start + direction * (float)i * segmentLength + new Vector3 (0, getHeight (i, _segment), 0);
				Vector3 linePointNxt = start + direction * (float)(i + 1) * segmentLength + new Vector3 (0, getHeight (i + 1, _segment), 0);
				Vector3 linePointNtNxt = start + direction * (float)(i + 2) * segmentLength + new Vector3 (0, getHeight (i + 2, _segment), 0);
				
				Vector3 directionHeight = (linePointNxt - linePointCur).normalized;
				Vector3 directionHeightNxt = (linePointNtNxt - linePointNxt).normalized;
				
				Vector3 bottom = dirToUp;
				
				
				if(j == 0)
				{
					verts [x + 4 * i] =  linePointCur + bottom * (eachWidth + _smallLineWidth);
					verts [x + 4 * i + 1] = linePointCur + bottom * (eachWidth - _smallLineWidth);
				}
				else
				{
					verts [x + 4 * i] =   linePointCur - bottom * (eachWidth + _smallLineWidth);
					verts [x + 4 * i + 1] =  linePointCur - bottom * (eachWidth - _smallLineWidth);
				}
				
				// The gradient is scaled by colorpercent, so the end of each strip reaches the
				// same gradient point where the head begins. The alpha is then replaced by the
				// fade mask.
				Color colorCur1 = 1f *Color.Lerp(ColorStart,ColorEnd ,eachPercent * colorpercent);
				
				colorCur1.a = eachAlpha;
				
				colors [x + 4 * i] = colorCur1;
				colors [x + 4 * i + 1] = colorCur1;
				
				
				uvs [x + 4 * i] = new Vector2 (repeatLength * eachPercent + repeatstart, 1);
				uvs [x + 4 * i + 1] = new Vector2 (repeatLength * eachPercent + repeatstart, 0);
				

				
				uvs2 [x + 4 * i] = new Vector2 (1f - eachPercent/left,0);
				uvs2 [x + 4 * i + 1] = new Vector2 (1f - eachPercent/left,1);
				
				
				Vector3 bottomNxt = dirToUp;
				
				if(j == 0)
				{
					verts [x + 4 * i + 2] = linePointNxt + bottomNxt * (nextWidth + _smallLineWidth);
					verts [x + 4 * i + 3] = linePointNxt + bottomNxt * (nextWidth - _smallLineWidth);
				}
				else
				{
					verts [x + 4 * i + 2] = linePointNxt- bottomNxt * (nextWidth + _smallLineWidth);
					verts [x + 4 * i + 3] = linePointNxt- bottomNxt * (nextWidth - _smallLineWidth);
				}
				
				
				Color colorCur2 = 1f *Color.Lerp(ColorStart,ColorEnd ,nextPercent * colorpercent);
				
				colorCur2.a = nextAlpha;
				
				colors [x + 4 * i + 2] = colorCur2;
				colors [x + 4 * i + 3] = colorCur2;
				
				
				uvs [x + 4 * i + 2] = new Vector2 (repeatLength * nextPercent + repeatstart, 1);
				uvs [x + 4 * i + 3] = new Vector2 (repeatLength * nextPercent + repeatstart, 0);
				
				uvs2 [x + 4 * i + 2] = new Vector2 (1f - nextPercent/left,0);
				uvs2 [x + 4 * i + 3] = new Vector2 (1f - nextPercent/left,1);


				
			}
		}

		mesh.vertices = verts;
		mesh.colors = colors;
		mesh.uv = uvs;
		mesh.uv2 = uvs2;
		
		
		// The first loop uses the j = 0 block's vertices with drawLine's winding. The second loop
		// starts at x, which still holds block 1's base, and reverses the winding because that
		// block is mirrored, so both strips face the same way.
		int[] tris = new int[12 * _segment + 6 + 6];
		
		for (int i = 0; i < _segment; i++) {
			tris [6 * i] = 4 * i; // #0  #3
			tris [6 * i + 1] = 4 * i + 1;// #1   #4
			tris [6 * i + 2] = 4 * i + 2;// #2   #5 
			
			tris [6 * i + 3] = 4 * i + 2;// #3  #0
			tris [6 * i + 4] = 4 * i + 1; //#4  #1
			tris [6 * i + 5] = 4 * i + 3;//#5  #2			
		}
		
		int startTris = 6 * _segment + 6;
		for (int i = 0; i < _segment; i++) {
			tris [6 * i + startTris] =  4 * i + 2 + x; 
			tris [6 * i + 1 + startTris] = 4 * i + 1 + x ; 
			tris [6 * i + 2 + startTris] = 4 * i + x; 
			
			tris [6 * i + 3 + startTris] = 4 * i + 3 + x; 
			tris [6 * i + 4 + startTris] = 4 * i + 1 + x; 
			tris [6 * i + 5 + startTris] = 4 * i + 2 + x ; 
			
		}
		
		mesh.SetTriangles (tris, submesh);
	}

	/// <summary>
	/// Vertices 0–4 form the filled head, drawn as three triangles fanning from the tip (vertex 0)
	/// in submesh 0. Vertices 5–18 are outline quads and corner caps in submesh+1, so the mesh
	/// needs at least submesh+2 submeshes.
	/// </summary>
	private void drawArrow (Mesh mesh, int submesh, Vector3 start, Vector3 end, float widthFactor, float colorPercent)
	{
		Vector3[] verts = new Vector3[19];
		Color[] colors = new Color[19];
		Vector2[] uvs = new Vector2[19];
		
		// arrowlength lerps from -0.5 to 0.3 head lengths. At widthFactor 0 the barbs move
		// forward, halfway toward the tip. At 1 they sit 0.3 head lengths behind the base.
		float	arrowwidth = Mathf.Lerp (ArrowWidthMin, ArrowWidthMax, widthFactor);
		
		float arrowlength = Mathf.Lerp (-0.5f, 0.3f, widthFactor);
		float length = (end - start).magnitude;
		Vector3 direction = (end - start).normalized;
		// right is direction rotated the other way in XZ, with direction's y kept.
		Vector3 right = direction;
		
		right.x = -direction.z;
		right.z = direction.x;
		
		verts [0] = end;
		uvs [0] = new Vector2 (1f, 0.5f);
		
		// getWidth(1, 1) gives s = 0, the width at the end of a strip, so the head's base matches
		// the body's tip.
		verts [2] =  start + right * getWidth (1, 1);
		uvs [2] = new Vector2 (1, 1);
		verts [3] = start - right * getWidth (1, 1);
		uvs [3] = new Vector2 (1, 0);
		
		
		verts [1] = verts [2] - direction * arrowlength * length + right * arrowwidth;
		uvs [1] = new Vector2 (1, 1);
		
		verts [4] = verts [3] - direction * arrowlength * length - right * arrowwidth;
		uvs [4] = new Vector2 (1, 0);
		
		
		verts [5] = verts [2] + direction * _smallLineWidth;
		verts [6] = verts [2] - direction * _smallLineWidth;
		
		// Vertices 7 and 8 straddle barb 1 along the line toward the head's midpoint. The
		// half-width grows from 1.3 to 2.6 times _smallLineWidth as widthFactor goes from 0 to 1.
		verts [7] = verts [1] +  ((start + end) / 2 -  verts [1]).normalized * (_smallLineWidth*1* 1.3f) * (1 + widthFactor);
		verts [8] = verts [1] -  ((start + end) / 2 -  verts [1]).normalized * (_smallLineWidth*1* 1.3f) * (1 + widthFactor);
		
		uvs [5] = new Vector2 (0, 0);
		uvs [6] = new Vector2 (0, 1);
		
		uvs [7] = new Vector2 (0.2f, 0);
		uvs [8] = new Vector2 (0.2f,1);
		
		
		
		
		
		// t = k(1 - cp) + cp maps k in 0..1 onto cp..1 of the gradient. Base corners (k = 0) take
		// cp, the tip (k = 1) takes ColorEnd, and the barbs take widthFactor. Example: cp 0.8 and
		// widthFactor 0.5 give 0.9.
		colors [5] = Color.Lerp(ColorStart, ColorEnd, 0 * (1f-colorPercent) +  colorPercent);
		colors [6] =  Color.Lerp(ColorStart, ColorEnd, 0 * (1f-colorPercent) +  colorPercent);
		
		colors [7] = Color.Lerp(ColorStart, ColorEnd, widthFactor* (1f-colorPercent) +  colorPercent);
		colors [8] = Color.Lerp(ColorStart, ColorEnd, widthFactor* (1f-colorPercent) +  colorPercent);
		
		
		
		
		//right triangle
		
		verts [9] = verts [0]  - direction * _smallLineWidth * 1.5f;
		verts [10] = verts [0]  + direction * _smallLineWidth * 1.5f;
		
		verts [11] = verts [4] +  ((start + end) / 2 -  verts [4]).normalized * (_smallLineWidth*1* 1.3f) * (1 + widthFactor);
		verts [12] =verts [4] -  ((start + end) / 2 -  verts [4]).normalized * (_smallLineWidth*1* 1.3f) * (1 + widthFactor);
		
		
		uvs [9] = new Vector2 (0.8f, 0);
		uvs [10] = new Vector2 (0.8f, 1);
		
		uvs [11] = new Vector2 (1.4f, 0);
		uvs [12] = new Vector2 (1.4f, 1);
		
		colors [9] = Color.Lerp(ColorStart, ColorEnd, 1 * (1f-colorPercent) +  colorPercent);
		colors [10] =  Color.Lerp(ColorStart, ColorEnd, 1 * (1f-colorPercent) +  colorPercent);
		
		colors [11] = Color.Lerp(ColorStart, ColorEnd, widthFactor* (1f-colorPercent) +  colorPercent);
		colors [12] = Color.Lerp(ColorStart, ColorEnd, widthFactor* (1f-colorPercent) +  colorPercent);
		
		verts [13] = verts [3]  + direction * _smallLineWidth;
		verts [14] = verts [3]  - direction * _smallLineWidth;
		
		
		
		uvs [13] = new Vector2 (1.6f, 0);
		uvs [14] = new Vector2 (1.6f, 1);
		
		colors [13] = Color.Lerp(ColorStart, ColorEnd, 0 * (1f-colorPercent) +  colorPercent);
		colors [14] =  Color.Lerp(ColorStart, ColorEnd, 0 * (1f-colorPercent) +  colorPercent);
		
		
		verts [15] = verts [2] - right * _smallLineWidth;
		verts [16] = verts [2];
		
		uvs [15] = new Vector2 (-0.1f, 0);
		uvs [16] = new Vector2 (0, .5f);
		
		colors [15] = Color.Lerp(ColorStart, ColorEnd, 0 * (1f-colorPercent) +  colorPercent);
		colors [16] =  Color.Lerp(ColorStart, ColorEnd, 0 * (1f-colorPercent) +  colorPercent);
		
		verts [17] = verts [3] + right * _smallLineWidth;;
		verts [18] = verts [3];
		
		uvs [17] = new Vector2 (1.5f, 0);
		uvs [18] = new Vector2 (1.4f, 0.5f);
		
		colors [17] = Color.Lerp(ColorStart, ColorEnd, 0 * (1f-colorPercent) +  colorPercent);
		colors [18] =  Color.Lerp(ColorStart, ColorEnd, 0 * (1f-colorPercent) +  colorPercent);
		
		
		// Indices 0–5 are set to white, which covers the fill vertices and outline vertex 5 set
		// above.
		for (int i = 0; i < 6; i++) {
			colors [i] = new Color(1,1,1,1);
		}
		
		
		mesh.vertices = verts;
		mesh.colors = colors;
		mesh.uv = uvs;
		
		int[] tris = new int[9];
		
		tris [0] = 2;
		tris [1] = 1;
		tris [2] = 0;
		
		tris [3] = 3;
		tris [4] = 2;
		tris [5] = 0;
		
		tris [6] = 4;
		tris [7] = 3;
		tris [8] = 0;
		
		// The outline runs base corner 2 → barb 1 → tip → barb 4 → base corner 3 as quads.
		// Triangles 16-5-15 and 17-13-18 cap the two base corners.
		int[] tris1 = new int[30];
		
		tris1 [0] = 6;
		tris1 [1] = 7;
		tris1 [2] = 5;
		
		tris1 [3] = 8;
		tris1 [4] = 7;
		tris1 [5] = 6;
		
		tris1 [6] = 8;
		tris1 [7] = 10;
		tris1 [8] = 9;
		
		tris1 [9] = 9;
		tris1 [10] = 7;
		tris1 [11] = 8;
		
		tris1 [12] = 9;
		tris1 [13] = 10;
		tris1 [14] = 11;
		tris1 [15] = 10;
		tris1 [16] = 12;
		tris1 [17] = 11;
		
		tris1 [18] = 12;
		tris1 [19] = 14;
		tris1 [20] = 11;
		tris1 [21] = 11;
		tris1 [22] = 14;
		tris1 [23] = 13;
		
		tris1 [24] = 16;
		tris1 [25] = 5;
		tris1 [26] = 15;
		
		tris1 [27] = 17;
		tris1 [28] = 13;
		tris1 [29] = 18;
		
		mesh.SetTriangles (tris, submesh);
		mesh.SetTriangles (tris1, submesh + 1);
	}

	/// <summary>
	/// Example: length 4 with arrowlength 1 puts the body on the first 3 units and gives
	/// colorpercent 0.75, so the strips and the head share one gradient.
	/// </summary>
	public void  SetMesh (Vector3 start, Vector3 end)
	{
		_start = start;
		_end = end;
		
		
		float length = (end - start).magnitude;
		
		
		float  arrowlength = Mathf.Lerp (ArrowLengthMin, ArrowLengthMax, length/_LengthFactor);
		Vector3 direction = (end - start).normalized;
		
		
		// If a filter has no mesh, a new one is filled here and assigned to the filter afterwards.
		Mesh mesh = meshFilter.mesh;
		if (mesh == null)
			mesh = new Mesh ();
		mesh.Clear ();
		
		
		// The submesh count is set after Clear and before SetTriangles, which needs that slot to
		// exist.
		mesh.subMeshCount = 1;
		drawLine (mesh, 0, start, end - direction * arrowlength);
		if (meshFilter.mesh == null)
			meshFilter.mesh = mesh;
		
		Mesh mesh0 = meshFilterLine.mesh;
		if (mesh0 == null)
			mesh0 = new Mesh ();
		mesh0.Clear ();
		
		
		mesh0.subMeshCount = 1;
		drawLineLine (mesh0, 0, start, end - direction * arrowlength, 1f - arrowlength/length);
		if (meshFilterLine.mesh == null)
			meshFilterLine.mesh = mesh0;
		
		Mesh mesh2 = meshFilterArrow.mesh;
		if (mesh2 == null)
			mesh2 = new Mesh ();
		mesh2.Clear ();
		
		
		// The head uses two submeshes: the fill in 0 and the outline in 1.
		mesh2.subMeshCount = 2;
		drawArrow (mesh2, 0, end - direction * arrowlength, end, length/_LengthFactor, 1f - arrowlength/length);
		if (meshFilterArrow.mesh == null)
			meshFilterArrow.mesh = mesh2;
		
	}
}
