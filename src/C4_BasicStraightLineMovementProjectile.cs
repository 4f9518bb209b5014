/*
 * Straight-line projectile that advances t01 by frame time over the estimated travel time and
 * moves every frame. On arrival it sets the HIT_TARGET phase, plays damage animations and sets
 * END; subclasses can override onHitActions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C4_BasicStraightLineMovementProjectile : C4_StraightLineMovementProjectileBase
{
	#region implement
	protected override IEnumerator afterStartActions()
	{
		float estimatedTimeToComplete = calculateEstimatedTotalTimeToComplete();
		float t01 = 0f;
        while (t01<1f)
        {
			// Example: with 0.5 s estimated at 60 fps, t01 grows by about 0.033 per frame. The
			// last step can pass a value a little above 1.
			t01 += Time.deltaTime / estimatedTimeToComplete;
            MoveProjectileInStraightLine(t01);
            yield return null;
        }

		onHitActions();
	}

    #endregion

    protected virtual void onHitActions()
    {
        actionAnimationControl.SetTimePhase("HIT_TARGET", string.Empty);
        actionAnimationControl.PlayAllUnitDamageAnimation(true);
        actionAnimationControl.SetTimePhase("END", string.Empty);
    }


}
