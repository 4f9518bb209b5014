/*
 * Gives projectiles a speed, a random speed spread and a travel curve, and estimates travel time
 * as distance over a randomized speed.
 */
using System;
using UnityEngine;
public abstract class C4_TravelDurationScaleWithDistanceProjectile : C4_EffectProjectileBase {
    [Header("projectile movement setting")]
    [Range(0.1f, 40f)] public float projectileTravelSpeed = 1f;
    [Range(0.1f, 20f)] public float randomProjectileTravelSpeedOffsetRange;
    [Tooltip("y=0 mean startPos, y=1 means already reach endPos")]
    public AnimationCurve projectileTravelCurve = AnimationCurve.Linear(0, 0, 1, 1);

    protected float calculateEstimatedTotalTimeToComplete() {
        float totalDistance = (startPos - actionEndPos).magnitude;
        // The randomized speed is clamped to 0.1–40. For example, 10 units at speed 5 ± 2 takes
        // between 1.43 and 3.33 s.
        float totalTime = totalDistance / Mathf.Clamp(projectileTravelSpeed + UnityEngine.Random.Range(-randomProjectileTravelSpeedOffsetRange, randomProjectileTravelSpeedOffsetRange), 0.1f, 40f);
        return totalTime;
    }
}
