/*
 * Animates one key press. TypeOnce starts a coroutine that offsets the local y by the curve value
 * times downDisplacement over duration seconds, then restores the starting y. The typing flag
 * drops calls while a press is running, so presses never overlap on one button.
 */
using UnityEngine;
using System.Collections;

public class C4CharacterLotteryTypingButton : MonoBehaviour {
    private bool typing = false;

    public void TypeOnce(float duration, AnimationCurve curve, float downDisplacement)
    {
        if (typing)
            return;
        StartCoroutine(TypeOnceCoroutine(duration, curve, downDisplacement));
    }

    private IEnumerator TypeOnceCoroutine(float duration, AnimationCurve curve, float downDisplacement)
    {
        typing = true;
        float originalLocalPosY = transform.localPosition.y;
        float t01 = 0;

        while (t01 < 1f)
        {
            transform.localPosition = new Vector3(
                transform.localPosition.x,
                originalLocalPosY + curve.Evaluate(t01) * downDisplacement,
                transform.localPosition.z
            );
            t01 += Time.deltaTime / duration;
            yield return null;
        }
        // Snaps back because the loop exits once t01 reaches 1 without evaluating the curve there.
        transform.localPosition = new Vector3(
            transform.localPosition.x,
            originalLocalPosY,
            transform.localPosition.z
        );
        typing = false;
    }
}
