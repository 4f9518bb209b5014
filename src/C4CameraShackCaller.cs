/*
 * Shakes the main camera after a particle system start. After the delay, each frame sets the
 * camera's local position from the two displacement curves, sampled at the elapsed fraction of
 * duration and scaled by intensity. Once duration has passed, the local position goes back to
 * zero.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("IxriTro/ParticleTriggerEffects/C4CameraShackCaller")]
public class C4CameraShackCaller : C4_ParticleSystemPlayEvent
{
    [Range(0f, 10f)]
    public float duration;
    [Range(0f, 10f)]
    public float delay;
    [Range(0f, 1f)]
    public float intensity = 1;
    public AnimationCurve cameraDisplacementX_OverTime;
    public AnimationCurve cameraDisplacementY_OverTime;


    protected override IEnumerator particleSystemStartEventOverrideCoroutine()
    {
        yield return new WaitForSeconds(delay);

        float timePassed = 0;
        Transform cameraTransform = CSingleton<CB_Camera>.Instance.mainCamera.transform;
        // A duration of 0 skips the loop, so nothing divides by zero and the camera goes straight
        // to the reset. With duration 0.5 and 0.1 s frames, the curves are sampled at about 0,
        // 0.2, 0.4, 0.6 and 0.8.
        while (timePassed < duration)
        {
            Vector2 finalCameraXYDisplacement;
            finalCameraXYDisplacement.x = cameraDisplacementX_OverTime.Evaluate(timePassed / duration);
            finalCameraXYDisplacement.y = cameraDisplacementY_OverTime.Evaluate(timePassed / duration);

            timePassed += Time.deltaTime;

            // The Vector2 converts to a Vector3 with z 0, so the local position is replaced rather
            // than offset.
            cameraTransform.localPosition = finalCameraXYDisplacement * intensity;

            yield return null;
        }

        // This also writes z as 0, so the camera ends at its parent's origin whatever local offset
        // it had before the shake.
        cameraTransform.localPosition = Vector2.zero;
    }
}
