/*
 * When the projectile hits, marks the HIT_TARGET phase. A frame later it hides the acting unit and
 * slides it along a curve from the action's start position to its end position. It then shows the
 * unit again and marks END.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C4_TeleportStraightLineMovementProjectile : C4_BasicStraightLineMovementProjectile {
    public AnimationCurve charTravelCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public float charTravelTime = 0.25f;
    protected override void onHitActions() {
        actionAnimationControl.SetTimePhase("HIT_TARGET", string.Empty);

        StartCoroutine(afterOnHitActions());
    }
    System.Collections.IEnumerator afterOnHitActions() {
        yield return null;
        actionAnimationControl.UnitBefore.unitView.gameObject.SetActive(false);
        var start = actionAnimationControl.ActionNode.m_posUnitStart.ToVector3();
        var end = actionAnimationControl.ActionNode.m_posUnitEnd.ToVector3();
        
        float charMoveLerpT = 0f;
        while(charMoveLerpT < 1f) {
            float realCharMovementLerpT = charTravelCurve.Evaluate(charMoveLerpT);
            actionAnimationControl.UnitBefore.unitView.transform.localPosition = Vector3.Lerp(start, end, realCharMovementLerpT);
            // Progress grows by deltaTime over charTravelTime: at 60 fps and 0.25 s that is about
            // 0.067 a frame, or about 15 frames. The position is set to end afterwards because the
            // last step stops short of 1.
            charMoveLerpT += (Time.deltaTime / charTravelTime);
            yield return null;
        }
        actionAnimationControl.UnitBefore.unitView.transform.localPosition = end;
        actionAnimationControl.UnitBefore.unitView.gameObject.SetActive(true);

        actionAnimationControl.SetTimePhase("END", string.Empty);

    }
}
