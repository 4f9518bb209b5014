/*
 * Bounces a row of sprite characters and then fades them. StartAnimation records each sprite's
 * local position and starts a coroutine. The coroutine first offsets each sprite's Y along a
 * curve, with start times staggered per character, then sets one shared alpha curve on all
 * sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C4_SpringTextAnimation : MonoBehaviour {
    public AnimationCurve normalizedLocalPosOffsetYCurve;
    public float localPosOffsetYCurveDuration = 1.0f;
    public float locaPosOffsetYCurveMultiplier = 1.0f;
    public float alphaCurveDuration = 0.5f;
    public float alphaCurveStartWaitTime = 0f;
    public AnimationCurve alphaCurve;
    
    public float timeOffsetBetweenTextChar = 0.1f;

    Vector3[] originalTextGOLocalPos;

    List<SpriteRenderer> allTextRendererList;

    public void StartAnimation(List<SpriteRenderer> allTextRendererList) {
        originalTextGOLocalPos = new Vector3[allTextRendererList.Count];

        this.allTextRendererList = allTextRendererList;

        for (int i = 0; i < originalTextGOLocalPos.Length; i++) {
            originalTextGOLocalPos[i] = allTextRendererList[i].transform.localPosition;
        }

        StartCoroutine(textAnimation());
    }

    IEnumerator textAnimation()
    {
        float currentTime = 0f;
        // The total run lasts the curve duration plus one stagger step per character, so the most
        // delayed character can finish.
        while (currentTime < localPosOffsetYCurveDuration + timeOffsetBetweenTextChar * allTextRendererList.Count) {

            for (int i = 0; i < allTextRendererList.Count; i++) {
                // The last character has no delay and character 0 has the most. With 3 characters,
                // an offset of 0.1 and a duration of 1, character 0 reaches normalized time 0 at
                // 0.2 s.
                float normalizedTime = (currentTime - (allTextRendererList.Count - 1 - i) * timeOffsetBetweenTextChar) / localPosOffsetYCurveDuration;
                float result = normalizedLocalPosOffsetYCurve.Evaluate(normalizedTime) * locaPosOffsetYCurveMultiplier;

                allTextRendererList[i].transform.localPosition = new Vector3(originalTextGOLocalPos[i].x, originalTextGOLocalPos[i].y + result, originalTextGOLocalPos[i].z);
            }

            // Time advances after the positions are applied, so the last frame may stop just short
            // of the curve's end value.
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (alphaCurveStartWaitTime > 0f)
        {
            yield return new WaitForSeconds(alphaCurveStartWaitTime);
        }

        currentTime = 0f;
        while (currentTime < alphaCurveDuration) {
            for (int i = 0; i < allTextRendererList.Count; i++)
            {
                Color c = allTextRendererList[i].color;
                // Every character gets the same alpha at the same moment; the stagger applies only
                // to the bounce.
                c.a = alphaCurve.Evaluate(currentTime / alphaCurveDuration);
                allTextRendererList[i].color = c;
            }

            currentTime += Time.deltaTime;
            yield return null;
        }

    }
}
