/*
 * Straight-line projectile that trails a two-point LineRenderer rope from the shooter to itself,
 * then pulls the first target. After the flight it sets HIT_TARGET and waits until
 * TIME_UNTIL_PULL_AFTER_SHOOT seconds have passed since launch. It then sets the CUSTOM
 * PULL_TARGET and END phases, plays damage animations and ends the visual. The rope follows the
 * first target for 0.75 s, fades over 0.25 s and is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C4_RopePullStraightLineMovementProjectile : C4_StraightLineMovementProjectileBase
{
	#region extra spline curve setting
	[Header ("rope setting")]
	public Material lineRenererMaterial;
	public float lineRenererWidth;

    const string RopeObjectLayerName = "ContributeToPlanarReflectionBufferAlso_DirectReRender";
    const float TIME_UNTIL_PULL_AFTER_SHOOT = 1.25f;

    #endregion

    #region implement
    protected override IEnumerator afterStartActions()
	{
        GameObject ropeLineObject = new GameObject("New spawned rope line object by - " + gameObject.name);
        // Puts the rope on the layer with this name.
        ropeLineObject.layer = LayerMask.NameToLayer(RopeObjectLayerName);
        LineRenderer ropeLineRenerer = ropeLineObject.AddComponent<LineRenderer>();
        ropeLineRenerer.positionCount = 2;
        ropeLineRenerer.sharedMaterial = lineRenererMaterial;
        ropeLineRenerer.startWidth = lineRenererWidth;
        ropeLineRenerer.endWidth = lineRenererWidth;

        float estimatedTimeToComplete = calculateEstimatedTotalTimeToComplete();
		float t01 = 0f;
		// This timer also counts down during the flight, so the wait after the hit covers only
		// what is left. Example: a 0.5 s flight leaves 0.75 s, and a flight longer than 1.25 s
		// skips the wait.
		float timeRemainUntilPullAfterShoot = TIME_UNTIL_PULL_AFTER_SHOOT;
        while (t01 < 1f)
		{
			t01 += Time.deltaTime / estimatedTimeToComplete;

			MoveProjectileInStraightLine(t01);
            // Both ends are refreshed every frame because the shooter and the projectile can move.
            ropeLineRenerer.SetPosition(0, startTransform.position);
            ropeLineRenerer.SetPosition(1, transform.position);

            timeRemainUntilPullAfterShoot -= Time.deltaTime;
            yield return null;
		}
        
        actionAnimationControl.SetTimePhase("HIT_TARGET", string.Empty);


        while (timeRemainUntilPullAfterShoot > 0f)
        {
            ropeLineRenerer.SetPosition(0, startTransform.position);
            ropeLineRenerer.SetPosition(1, transform.position);

            timeRemainUntilPullAfterShoot -= Time.deltaTime;
            yield return null;
        }

        actionAnimationControl.SetTimePhase("CUSTOM", "PULL_TARGET");
        actionAnimationControl.SetTimePhase("END", string.Empty);
        actionAnimationControl.PlayAllUnitDamageAnimation(true);
        EndSpawnedProjectileVisualThenCleanUp();

        float enemyMoveTimeRemain = 0.75f;
        // Requires at least one target. The rope's far end is held at the start height, matching
        // the flattened path.
        Transform endTransform = allTargetGOs[0].transform;
        while (enemyMoveTimeRemain > 0f)
        {
            ropeLineRenerer.SetPosition(0, startTransform.position);
            Vector3 newEndPos = endTransform.position;
            newEndPos.y = startPos.y;
            ropeLineRenerer.SetPosition(1, newEndPos);

            enemyMoveTimeRemain -= Time.deltaTime;
            yield return null;
        }

        float ropeLineFadeoutTime = 0.25f;

        while (ropeLineFadeoutTime > 0f)
        {
            // Alpha is the remaining time over 0.5, so it starts at 0.5 and falls toward 0 during
            // the 0.25 s.
            Color newRopeColor = new Color(1f, 1f, 1f, ropeLineFadeoutTime / 0.5f);
            ropeLineRenerer.startColor = newRopeColor;
            ropeLineRenerer.endColor = newRopeColor;

            ropeLineFadeoutTime -= Time.deltaTime;
            yield return null;
        }

        // The rope is a separate GameObject, not a child, so it is destroyed here.
        Destroy(ropeLineObject);
    }

    #endregion
}
