/*
 * Places the projectile on the start-to-end line at the travel curve's value for the given
 * progress, facing the end point.
 */
using UnityEngine;

public abstract class C4_StraightLineMovementProjectileBase : C4_TravelDurationScaleWithDistanceProjectile {
    protected void MoveProjectileInStraightLine(float t01) {
        float projectileMovementEvoledT01 = projectileTravelCurve.Evaluate(t01);
        transform.position = Vector3.Lerp(startPos, actionEndPos, projectileMovementEvoledT01);

        //look at target
        transform.LookAt(actionEndPos);
    }
}
