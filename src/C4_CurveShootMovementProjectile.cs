/*
 * Moves a projectile along an arched cubic Bezier from its start to the target point, turned to
 * face its direction of travel. afterStartActions builds the four curve points once. Each frame it
 * advances t01 by frame time over the estimated travel time, remaps it through
 * projectileTravelCurve and places the projectile on the curve. On arrival it sets HIT_TARGET,
 * plays damage animations and sets END.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C4_CurveShootMovementProjectile : C4_TravelDurationScaleWithDistanceProjectile
{
	Vector3 startSplinePoint;
    Vector3 startSplinePointControl;
    Vector3 endSplinePoint;
    Vector3 endSplinePointControl;

    Vector3 previousPos;
	public float startShootAngle = 52f;
    public float maximumHeightInWorldUnit = 2f;

	#region extra spline curve setting


	public float startSplineControlLength = 3f;
	public float endSplineControlLength = 1f;
    #endregion


    #region implement
    protected override IEnumerator afterStartActions()
    {
        float estimatedTimeToComplete = calculateEstimatedTotalTimeToComplete();

        // Depends on startPos and actionEndPos, which StartNow sets before this coroutine starts.
        initeAllSplinePoints();

        float t01 = 0f;
        while (t01 < 1f)
        {
            t01 += Time.deltaTime / estimatedTimeToComplete;
            MoveProjectileInCubicCurve(t01);
            yield return null;
        }

        actionAnimationControl.SetTimePhase("HIT_TARGET", string.Empty);
        actionAnimationControl.PlayAllUnitDamageAnimation(true);
        actionAnimationControl.SetTimePhase("END", string.Empty);
	}
	#endregion 

	#region extra
	void initeAllSplinePoints()
	{
        startSplinePoint = startPos;
        endSplinePoint = actionEndPos;

        // Arch height above the midpoint is tan(startShootAngle) times the distance. Example: 45°
        // and distance 4 give 4; the default 52° gives about 5.1.
        float ropeHeight = Mathf.Tan(Mathf.Deg2Rad * startShootAngle) * Vector3.Distance(startPos, actionEndPos);

        Vector3 center = (actionEndPos + startPos) / 2f;
        center.y += ropeHeight;

        // Each handle points from its end toward the raised center, with a length clamped between
        // 0.1 and the arch height. Example: with a height of 4, the default lengths 3 and 1 stay
        // unchanged.
        startSplinePointControl = startPos + Vector3.Normalize(center - startPos) * Mathf.Clamp(startSplineControlLength, 0.1f, ropeHeight);
        endSplinePointControl = actionEndPos + Vector3.Normalize(center - actionEndPos) * Mathf.Clamp(endSplineControlLength, 0.1f, ropeHeight);

        previousPos = startSplinePoint;
	}


	protected void MoveProjectileInCubicCurve(float t01)
	{
        // The travel curve reshapes timing along the path, so the projectile can, for example,
        // slow near the top while still ending at t=1.
        float travelDurationCurveEvaluatedTime01 = projectileTravelCurve.Evaluate(t01);

		C4SplineUtility.SplineOutput _evaluatePoint = 
			C4SplineUtility.EvaluateSingleSpline(startSplinePoint, startSplinePointControl, endSplinePoint, endSplinePointControl, travelDurationCurveEvaluatedTime01);
		transform.position = _evaluatePoint.position;
		// Faces along the movement since the last frame. The first frame measures from the start
		// point stored by initeAllSplinePoints.
		transform.LookAt(transform.position + _evaluatePoint.position - previousPos);
		previousPos = _evaluatePoint.position;
	}

    void OnDrawGizmos()
    {
		// Draws 100 samples at t = 0 to 0.99. Before the curve points are set they are all zero,
		// so every sphere sits at the origin.
		int totalILoop = 100;
        for (int i = 0; i < totalILoop; i++)
        {
            C4SplineUtility.SplineOutput _evaluatePoint = 
				C4SplineUtility.EvaluateSingleSpline(startSplinePoint, startSplinePointControl, endSplinePoint, endSplinePointControl, (float)i/totalILoop);
            Gizmos.DrawWireSphere(_evaluatePoint.position, 0.01f);
        }
    }

	#endregion

}
