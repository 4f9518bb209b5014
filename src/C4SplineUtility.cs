/*
 * Cubic Bezier evaluation and frame helpers used by the ribbon mesh, the follow object and the
 * curved projectile. EvaluateSingleSpline returns a point and its unit tangent. CalculateBinormal
 * and CalculateNormal build side vectors from a tangent and an up reference, and
 * CalculateOrientation turns those into a rotation.
 */
using UnityEngine;

public static class C4SplineUtility
{
    public struct SplineOutput
    {
        public Vector3 position;
		public Vector3 direction;
    }

    public static SplineOutput EvaluateSingleSpline(
        Vector3 startPoint, Vector3 startPointFowardHandle,
        Vector3 endPoint, Vector3 endPointBackwardHandle,
        float t)
    {
		// De Casteljau's method: three rounds of Lerp over start, start handle, end handle and
		// end. Note that the parameter order puts the end point before its handle.
		Vector3 level1StartPresent = Vector3.Lerp(startPoint, startPointFowardHandle, t);
		Vector3 level1MiddlePresent = Vector3.Lerp(startPointFowardHandle, endPointBackwardHandle, t);
		Vector3 level1EndPresent = Vector3.Lerp(endPointBackwardHandle, endPoint, t);

        Vector3 level2StartPresent = Vector3.Lerp(level1StartPresent, level1MiddlePresent, t);
        Vector3 level2EndPresent = Vector3.Lerp(level1MiddlePresent, level1EndPresent, t);

        Vector3 level3Present = Vector3.Lerp(level2StartPresent, level2EndPresent, t);

        return new SplineOutput()
        {
            position = level3Present,
            direction = Vector3.Normalize(level2EndPresent - level2StartPresent)
        };
    }

    public static Quaternion CalculateOrientation(Vector3 direction, Vector3 upVectorReference)
    {
		Vector3 normal = CalculateNormal(direction, upVectorReference);
        return CalculateOrientationFast(direction, normal);
    }

    public static Quaternion CalculateOrientationFast(Vector3 direction, Vector3 normal)
    {
        return Quaternion.LookRotation(direction, normal);
    }

	public static Vector3 CalculateBinormal(Vector3 direction, Vector3 upVectorReference)
	{
		return Vector3.Cross(direction, upVectorReference);
	}

	/// <summary>
	/// Example: direction (0,0,1) and up (0,1,0) give binormal (-1,0,0) and normal (0,-1,0). A
	/// direction parallel to up makes both zero.
	/// </summary>
	public static Vector3 CalculateNormal(Vector3 direction, Vector3 upVectorReference)
	{
		Vector3 binormal = CalculateBinormal(direction, upVectorReference);
		return Vector3.Cross(direction, binormal);
	}
}
