/*
 * Shakes the main camera after a delay. VfxStartNow stops any running shake and starts a coroutine
 * that offsets the camera's local x and y by two curves sampled over normalized time and scaled by
 * intensity, then puts the camera back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CB_VictoryCameraShack : MonoBehaviour
{
    public AnimationCurve cameraDisplacementX_OverTime;
    public AnimationCurve cameraDisplacementY_OverTime;
    [Range(0, 2)]
    public float intensity = 1;
    [Range(0, 10)]
    public float duration;
    [Range(0, 10)]
    public float delay;

    bool shacking;

    Coroutine currentCoroutine;

    Transform cameraTransform;

    Vector3 originalLocalPos;

    public void VfxStartNow()
    {
        cameraTransform = CB_Camera.Instance.mainCamera.transform;

        // A stopped coroutine never reaches its reset line, so a shake left mid-way is undone here
        // before the new one starts.
        if (currentCoroutine != null)
            StopCoroutine(currentCoroutine);
        if (shacking)
        {
            cameraTransform.localPosition = originalLocalPos;
            shacking = false;
        }

        currentCoroutine = StartCoroutine(particleSystemStartEventOverrideCoroutine());

    }

    public IEnumerator particleSystemStartEventOverrideCoroutine()
	{
        yield return new WaitForSeconds(delay);

        float timePassed = 0;

        // The rest position is read after the delay, so camera moves made during the delay are
        // kept.
        originalLocalPos = cameraTransform.localPosition;
        shacking = true;

        while (timePassed < duration)
        {
            Vector2 finalCameraXYDisplacement;
            // Time is advanced after sampling, so the first frame samples 0. Example: duration 2
            // and timePassed 1 sample 0.5; a curve value of 0.3 times intensity 1.5 gives +0.45. A
            // duration of 0 skips the loop.
            finalCameraXYDisplacement.x = originalLocalPos.x + cameraDisplacementX_OverTime.Evaluate(timePassed / duration) * intensity;
            finalCameraXYDisplacement.y = originalLocalPos.y + cameraDisplacementY_OverTime.Evaluate(timePassed / duration) * intensity;

            timePassed += Time.deltaTime;

            // Only x and y are displaced; z keeps its original value.
            cameraTransform.localPosition = new Vector3(finalCameraXYDisplacement.x, finalCameraXYDisplacement.y, originalLocalPos.z);

            yield return null;
        }

        cameraTransform.localPosition = originalLocalPos;

        shacking = false;
    }

}
