/*
 * Rebuilds a flat ribbon mesh every frame, in the editor as well, along a cubic Bezier curve given
 * by four Transforms, and places an extra GameObject on the same curve. Update makes sure the
 * mesh, MeshFilter and MeshRenderer exist, then samples segmentCount+1 curve points between startT
 * and endT. It turns those points into normalized arc lengths and writes two vertices per point,
 * offset sideways, with width, color and a UV that runs along the length. The index buffer joins
 * each pair of neighboring points with two triangles. C4SwordEffectAnimator writes startT, endT,
 * width, color and the follow parameter from outside, and the next Update uses whatever values are
 * current.
 */
using UnityEngine;
/// <summary>
/// Makes Update run in edit mode too, so the mesh follows the points while they are moved in the
/// scene view.
/// </summary>
[ExecuteInEditMode]
[DisallowMultipleComponent]
public class C4SplineTester : MonoBehaviour
{
    [Range(0f, 1f)]
    public float startT;
    [Range(0f, 1f)]
    public float endT = 1f;
    public Color color;
    /// <summary>
    /// Sampled by layer position 0..1 along the ribbon, not by spline t, then multiplied by color.
    /// </summary>
    public Gradient colorCurve;
    public float width = 1f;
    /// <summary>
    /// The default runs from 1 at the start to 0 at the end. It is sampled like colorCurve and
    /// scaled by width, and each side is offset by that amount times the side vector's length.
    /// </summary>
    public AnimationCurve widthCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
    public Transform startPoint;
    public Transform startPointHandle;
    public Transform endPoint;
    public Transform endPointHandle;

    /// <summary>
    /// Number of quads along the ribbon; the mesh gets segmentCount+1 vertex pairs. At 0 there is
    /// one pair and no triangles.
    /// </summary>
    public int segmentCount;
    public Material material;
    public bool flipTriangle = false;
    public bool uvRotate90 = false;

    public GameObject additionalGOFollow;
    /// <summary>
    /// Spline t for the follow object over the whole curve in world space; startT and endT do not
    /// affect it.
    /// </summary>
    public float additionalGOFollowT01;
    public bool useNormalInsteadOfBinormal = false;

    [Header("debug")]
    public Mesh Arrow;
    #region runtime field
        MeshFilter meshFilter;
        MeshRenderer meshRenderer;
        Mesh splineMesh;
        Vector3[] vertices;
        int[] indices;
        Vector2[] uvs;
        Color32[] colors;
        /// <summary>
        /// One curve sample (position and unit tangent) per layer, filled at the start of Update.
        /// </summary>
        C4SplineUtility.SplineOutput[] rawSplineOutputs;
        /// <summary>
        /// Arc length from the first sample to each layer, divided by the total so the values run
        /// from 0 to 1.
        /// </summary>
        float[] rawSplineCumulativeDistances;
        /// <summary>
        /// Same layout, but it sums 1/sqrt of each step length before normalizing.
        /// </summary>
        float[] allSplineCumulativeDistancesFlipXY;
    #endregion

    void Update()
    {
        if (!splineMesh) {
            splineMesh = new Mesh();
        }

        if (!meshFilter) {
            meshFilter = GetComponent<MeshFilter>();
            if (!meshFilter) {
                meshFilter = gameObject.AddComponent<MeshFilter>();
            }

            // The mesh is assigned only when the filter is first found; later frames refill the
            // same Mesh object.
            meshFilter.sharedMesh = splineMesh;
        }

        if (!meshRenderer)
        {
            meshRenderer = GetComponent<MeshRenderer>();
            if (!meshRenderer)
            {
                meshRenderer = gameObject.AddComponent<MeshRenderer>();
            }
        }
        // Reassigned every frame so a material changed in the Inspector shows up at once.
        meshRenderer.sharedMaterial = material;

		// Example: segmentCount 4 gives 5 layers and 10 vertices.
		int numOfVerticesPerLayer = segmentCount + 1;
		int numOfTotalVertices = numOfVerticesPerLayer * 2;
        // The arrays are kept across frames and reallocated only when segmentCount changes their
        // required size.
        if (vertices == null || vertices.Length != numOfTotalVertices)
        {
            vertices = new Vector3[numOfTotalVertices];
        }

        if (uvs == null || uvs.Length != numOfTotalVertices)
        {
            uvs = new Vector2[numOfTotalVertices];
        }

        if (colors == null || colors.Length != numOfTotalVertices)
        {
            colors = new Color32[numOfTotalVertices];
        }

        if (rawSplineOutputs == null || rawSplineOutputs.Length != numOfVerticesPerLayer)
        {
            rawSplineOutputs = new C4SplineUtility.SplineOutput[numOfVerticesPerLayer];
        }

        if (rawSplineCumulativeDistances == null || rawSplineCumulativeDistances.Length != numOfVerticesPerLayer)
        {
            rawSplineCumulativeDistances = new float[numOfVerticesPerLayer];
        }
        if (allSplineCumulativeDistancesFlipXY == null || allSplineCumulativeDistancesFlipXY.Length != numOfVerticesPerLayer)
        {
            allSplineCumulativeDistancesFlipXY = new float[numOfVerticesPerLayer];
        }

        for (int eachLayerIndex = 0; eachLayerIndex < rawSplineOutputs.Length; eachLayerIndex++)
        {
            // Layer t runs from 0 up to 1. It is then scaled by the span between
            // startT and endT and shifted by startT.
            float t01 = (float)eachLayerIndex / (float)Mathf.Max(segmentCount, 1);
            // Example: startT 0.2, endT 0.6 and segmentCount 4 give t = 0.2, 0.3, 0.4, 0.5, 0.6.
            // The span uses Abs, so it is always added upward from startT.
            t01 *= Mathf.Abs(startT-endT);
            t01 += startT;
            // Uses the points' localPosition, while the follow object and the gizmos use world
            // positions.
            rawSplineOutputs[eachLayerIndex] = C4SplineUtility.EvaluateSingleSpline(
				startPoint.localPosition, startPointHandle.localPosition,
				endPoint.localPosition, endPointHandle.localPosition, 
                t01);
        }

        //cumulative distances calculation
#region CumulativeDistanceCalculation
        rawSplineCumulativeDistances[0] = 0f;
        float accumulateDistance = 0f;
        // Each entry is the running sum of straight-line distances between consecutive samples.
        Vector3 previousPosition = rawSplineOutputs[0].position;
        for (int eachLayerIndex = 1; eachLayerIndex < rawSplineCumulativeDistances.Length; eachLayerIndex++)
        {
            Vector3 currentPosition = rawSplineOutputs[eachLayerIndex].position;

            float currentDistance = (currentPosition - previousPosition).magnitude;
            accumulateDistance += currentDistance;

            rawSplineCumulativeDistances[eachLayerIndex] = accumulateDistance;
            previousPosition = currentPosition;
        }
        for (int eachLayerIndex = 1; eachLayerIndex < rawSplineCumulativeDistances.Length; eachLayerIndex++)
        {
            // Divides by the last entry, the total length, while entry 0 stays 0. Example: step
            // lengths 1 and 3 give 0, 1, 4, which become 0, 0.25, 1.
            rawSplineCumulativeDistances[eachLayerIndex] = rawSplineCumulativeDistances[eachLayerIndex]/rawSplineCumulativeDistances[rawSplineCumulativeDistances.Length - 1];
        }

		allSplineCumulativeDistancesFlipXY[0] = 0f;
		accumulateDistance = 0f;
		previousPosition = rawSplineOutputs[0].position;
		for (int eachLayerIndex = 1; eachLayerIndex < allSplineCumulativeDistancesFlipXY.Length; eachLayerIndex++)
		{
			Vector3 currentPosition = rawSplineOutputs[eachLayerIndex].position;

            // Each step adds 1/sqrt of its length, so short steps weigh more than long ones in
            // this table.
            float currentDistance = 1f/Mathf.Sqrt((currentPosition - previousPosition).magnitude);
            accumulateDistance += currentDistance;

			allSplineCumulativeDistancesFlipXY[eachLayerIndex] = accumulateDistance;
			previousPosition = currentPosition;
		}
		for (int eachLayerIndex = 1; eachLayerIndex < rawSplineCumulativeDistances.Length; eachLayerIndex++)
		{
			allSplineCumulativeDistancesFlipXY[eachLayerIndex] = allSplineCumulativeDistancesFlipXY[eachLayerIndex]/ allSplineCumulativeDistancesFlipXY[rawSplineCumulativeDistances.Length - 1];
		}
#endregion
        // Clearing first lets the new vertex array be smaller than the indices of the previous
        // triangle list.
        splineMesh.Clear();
		for (int eachLayerIndex = 0; eachLayerIndex < numOfVerticesPerLayer; eachLayerIndex ++)
        {
            // Layer position by index, used for width, color and UV. Unlike the sampling loop, it
            // is not remapped to startT..endT.
            float t01 = (float)eachLayerIndex / (float)Mathf.Max(segmentCount, 1);

			Vector3 upVector = Vector3.up;

			Vector3 binormal;
			// Example: for a tangent (0,0,1) the binormal is (-1,0,0) and the normal is (0,-1,0).
			// The ribbon therefore lies flat with the binormal and stands upright with the normal.
			if (!useNormalInsteadOfBinormal)
			{
				binormal = C4SplineUtility.CalculateBinormal(rawSplineOutputs[eachLayerIndex].direction, upVector);
			}else
			{
				binormal = C4SplineUtility.CalculateNormal(rawSplineOutputs[eachLayerIndex].direction, upVector);
			}

            Vector3 offsetDirthisLayer = binormal * widthCurve.Evaluate(t01)*width;
			// Even vertices are on one side of the curve point and odd vertices on the other.
			vertices[2 * eachLayerIndex + 0] = rawSplineOutputs[eachLayerIndex].position + offsetDirthisLayer;
			vertices[2 * eachLayerIndex + 1] = rawSplineOutputs[eachLayerIndex].position - offsetDirthisLayer;

            // The Color result is converted to Color32 when it is stored.
            Color colorThisT = colorCurve.Evaluate(t01) * color;
            colors[2 * eachLayerIndex + 0] = colorThisT;
            colors[2 * eachLayerIndex + 1] = colorThisT;

            // t01 equals i/segmentCount, so Sample lands exactly on index i and returns that
            // layer's normalized arc length. The texture therefore advances with distance rather
            // than with spline t.
            float cumulativeUniformT01 = convertNaiveT01ToUniformT01(t01);
            // With uvRotate90, U runs along the ribbon and V across it; otherwise U runs across
            // and V along.
            if (uvRotate90)
            {
                uvs[2 * eachLayerIndex + 0] = new Vector2(cumulativeUniformT01, 0f);
                uvs[2 * eachLayerIndex + 1] = new Vector2(cumulativeUniformT01, 1f);
            }
            else
            {
                uvs[2 * eachLayerIndex + 0] = new Vector2(0f, cumulativeUniformT01);
                uvs[2 * eachLayerIndex + 1] = new Vector2(1f, cumulativeUniformT01);
            }
        }

		// Two triangles of three indices each per segment.
		int numOfTotalIndices = segmentCount * 3 * 2;

        if (indices == null || indices.Length != numOfTotalIndices)
        {
            indices = new int[numOfTotalIndices];
        }

        for (int eachSegmentIndex = 0; eachSegmentIndex < segmentCount; ++eachSegmentIndex)
        {
            // Segment s uses vertices 2s and 2s+1 at layer s and 2s+2 and 2s+3 at layer s+1,
            // forming triangles (2s+2, 2s+1, 2s) and (2s+2, 2s+3, 2s+1).
            indices[eachSegmentIndex * 6 + 0] = (eachSegmentIndex * 2) + 2;
            indices[eachSegmentIndex * 6 + 1] = (eachSegmentIndex * 2) + 1;
            indices[eachSegmentIndex * 6 + 2] = (eachSegmentIndex * 2) + 0;
            indices[eachSegmentIndex * 6 + 3] = (eachSegmentIndex * 2) + 2;
            indices[eachSegmentIndex * 6 + 4] = (eachSegmentIndex * 2) + 3;
            indices[eachSegmentIndex * 6 + 5] = (eachSegmentIndex * 2) + 1;
        }

        // Swapping the first and third index of each triangle reverses its winding, which turns
        // the visible face to the other side.
        if (flipTriangle)
        {
            for (int eachSegmentIndex = 0; eachSegmentIndex < segmentCount; ++eachSegmentIndex)
            {
                var tempVertice = indices[eachSegmentIndex * 6 + 0];
                indices[eachSegmentIndex * 6 + 0] = indices[eachSegmentIndex * 6 + 2];
                indices[eachSegmentIndex * 6 + 2] = tempVertice;

                tempVertice = indices[eachSegmentIndex * 6 + 3];
                indices[eachSegmentIndex * 6 + 3] = indices[eachSegmentIndex * 6 + 5];
                indices[eachSegmentIndex * 6 + 5] = tempVertice;
            }
        }

		// Vertices are set before triangles, so every index refers to a vertex that already
		// exists.
		splineMesh.vertices = vertices;
		splineMesh.uv = uvs;
        splineMesh.colors32 = colors;
		splineMesh.triangles = indices;

        #region follow
        // Evaluated with world positions and placed in world space, apart from the local-space
        // mesh.
        C4SplineUtility.SplineOutput additionalGOFollowOutput = C4SplineUtility.EvaluateSingleSpline(
           startPoint.position, startPointHandle.position,
           endPoint.position, endPointHandle.position,
           additionalGOFollowT01);
        additionalGOFollow.transform.position = additionalGOFollowOutput.position;
        // LookRotation with the curve normal as up (see C4SplineUtility.CalculateOrientation).
        additionalGOFollow.transform.rotation = C4SplineUtility.CalculateOrientation(additionalGOFollowOutput.direction, Vector3.up);
        #endregion
    }

    /// <summary>
    /// Maps a layer position to its normalized arc length through the cumulative table.
    /// </summary>
    float convertNaiveT01ToUniformT01(float naiveT01)
    {
        return rawSplineCumulativeDistances.Sample(naiveT01);
    }

	/// <summary>
	/// Same lookup against the 1/sqrt-weighted table.
	/// </summary>
	float convertNaiveT01ToUniformReverseT01(float naiveT01)
	{
		return allSplineCumulativeDistancesFlipXY.Sample(naiveT01);
	}

	void OnDrawGizmos()
	{
		float targetCubeSize = 0.1f;
		Vector3 targetSize = new Vector3(targetCubeSize, targetCubeSize, targetCubeSize);
		Gizmos.DrawWireCube(startPoint.position, targetSize);
		Gizmos.DrawWireCube(startPointHandle.position, targetSize);
		Gizmos.DrawLine(startPoint.position, startPointHandle.position);

		Gizmos.DrawWireCube(endPoint.position, targetSize);
		Gizmos.DrawWireCube(endPointHandle.position, targetSize);
		Gizmos.DrawLine(endPoint.position, endPointHandle.position);

        C4SplineUtility.SplineOutput previousOutput = C4SplineUtility.EvaluateSingleSpline(
       startPoint.position, startPointHandle.position,
       endPoint.position, endPointHandle.position,
       0f);
        // Samples t = eachT/segmentCount for eachT from 0 to segmentCount-1. Each step draws a
        // line from the previous sample to the current one, plus the previous sample's tangent in
        // blue and its negated normal in red.
        for (int numOfT = segmentCount, eachT = 0; eachT < numOfT; eachT++)
		{
            C4SplineUtility.SplineOutput currentOutput = C4SplineUtility.EvaluateSingleSpline(
        startPoint.position, startPointHandle.position,
        endPoint.position, endPointHandle.position,
        (float)eachT / (float)numOfT);

            Gizmos.color = Color.white;
            Gizmos.DrawLine(previousOutput.position, currentOutput.position);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(previousOutput.position, previousOutput.position+previousOutput.direction);

			Gizmos.color = Color.red;
			Gizmos.DrawLine(previousOutput.position, previousOutput.position - C4SplineUtility.CalculateNormal(previousOutput.direction, Vector3.up));
            previousOutput = currentOutput;
        }
    }
}
