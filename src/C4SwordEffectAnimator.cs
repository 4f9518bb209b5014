/*
 * Drives a C4SplineTester by writing its startT, endT, width, color and follow position from
 * curves over time. Start runs one cycle after another while debugLoop is true. Each cycle waits
 * waitPerCycle seconds, animates the fields for duration seconds, sets them to the curves' values
 * at 1, then may hide the follow object and raises OnFinish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class C4SwordEffectAnimator : MonoBehaviour
{
    public C4SplineTester target;

    public float offset;

    public float duration = 0.5f;
    public float waitPerCycle = 0.2f;

    public AnimationCurve startT;
    public AnimationCurve endT;
    public Gradient color;
    public AnimationCurve widthCurve;
    public float width;
    public AnimationCurve additionalGOFollowCurve;

    public bool disableFollowGO_OnEnd = true;
    public EventHandler OnFinish;

    public bool debugLoop = true;

    IEnumerator Start()
    {
        // While debugLoop is true, the next cycle starts when one ends.
        do
        {
            yield return StartCoroutine(ProcessOneAnimationCycle());
        } while (debugLoop);
    }

    IEnumerator ProcessOneAnimationCycle()
    {
        yield return new WaitForSeconds(waitPerCycle);
        float timePassedInSec = 0f;
        float t01 = 0f;

        target.additionalGOFollow.SetActive(true);

        // t01 is updated before the curves are read, so the last pass evaluates them slightly
        // above 1; the block after the loop then writes the exact end values.
        while (t01 <= 1f)
        {
            timePassedInSec += Time.deltaTime;
            t01 = timePassedInSec / duration;

            target.color = color.Evaluate(t01);
            target.startT = startT.Evaluate(t01);
            target.endT = endT.Evaluate(t01);
            // This sets the tester's overall width, and the tester's own widthCurve still shapes
            // it along the ribbon.
            target.width = widthCurve.Evaluate(t01) * width;
            target.additionalGOFollowT01 = additionalGOFollowCurve.Evaluate(t01);

            yield return null;
        }

        target.color = color.Evaluate(1f);
        target.startT = startT.Evaluate(1f);
        target.endT = endT.Evaluate(1f);
        target.width = widthCurve.Evaluate(1f) * width;
        target.additionalGOFollowT01 = additionalGOFollowCurve.Evaluate(1f);

        if (disableFollowGO_OnEnd)
            target.additionalGOFollow.SetActive(false);

        // Raised at the end of every cycle, including each looped one.
        OnFinish?.Invoke(this, EventArgs.Empty);
    }
}
