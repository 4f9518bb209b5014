/*
 * When the particle system on this object starts playing, which the base class detects, this waits
 * delay seconds. It then asks the post-process manager singleton for a 3D LUT color correction
 * built from the texture, the lerp curve and the duration.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("IxriTro/ParticleTriggerEffects/C43DLUTColorCorrectionCaller")]
public class C43DLUTColorCorrectionCaller : C4_ParticleSystemPlayEvent
{
    public Texture2D colorCorrection3DLUTTex;
    [Tooltip("only use value within 01, value outside will be clamped within 01")]
    public AnimationCurve normalizedLerpRatioCurve = AnimationCurve.Linear(0, 1, 1, 0);
    public float delay;
    public float duration = 0.5f;


    protected override IEnumerator particleSystemStartEventOverrideCoroutine()
    {
        // add some delay for some case
        yield return new WaitForSeconds(delay);

        // main execution
        CSingleton<C4_PostProcessManager>.Instance.Create3DLUTColorCorrection(colorCorrection3DLUTTex, normalizedLerpRatioCurve, duration, true);
    }
}
