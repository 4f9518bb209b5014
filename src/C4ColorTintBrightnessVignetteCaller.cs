/*
 * On a particle system start, this waits delay seconds. It then passes the tint gradient, the
 * brightness, the brightness, vignette and strength curves, this object's world position, the
 * center flag and the duration to the post-process material script's tint, brightness and vignette
 * effect. The position is read after the delay, so a moving emitter supplies where it is at that
 * moment.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("IxriTro/ParticleTriggerEffects/C4ColorTintBrightnessVignetteCaller")]
public class C4ColorTintBrightnessVignetteCaller : C4_ParticleSystemPlayEvent
{
    public Gradient colorTintCurve;
    /// <summary>
    /// This value is passed separately from normalizedBrightnessCurve; the material script decides
    /// how the two combine.
    /// </summary>
    public float brightness = 1;

    [Tooltip("final lerp 0~1, usually use to fadeout at the end")]
    public AnimationCurve effectStrength = AnimationCurve.Linear(0,1,1,0);

    public float delay;
    public float duration = 0.5f;

    public AnimationCurve normalizedBrightnessCurve = AnimationCurve.Linear(0, 2, 1, 1);

    [Tooltip("-100(soft) ~ 100(hard)")]
    public AnimationCurve vignetteSharpnessCurve = AnimationCurve.Linear(0, 0, 1, 0);
    [Tooltip("0(no effect) ~ 100(strong effect even near center), just like threshold offset")]
    public AnimationCurve vignetteDarknessCurve = AnimationCurve.Linear(0, 50, 1, 50);
    [Tooltip("vignette center = caller's world pos?")]
    public bool useWorldPosAsVignetteCenter = true;

    protected override IEnumerator particleSystemStartEventOverrideCoroutine()
    {
        // add some delay for some case
        yield return new WaitForSeconds(delay);

        // main execution
        CSingleton<C4_PostProcessManager>.Instance.postprocessMaterialScript.CreateColorTintBrightnessVignette(colorTintCurve, brightness, normalizedBrightnessCurve, vignetteSharpnessCurve, vignetteDarknessCurve, effectStrength, transform.position, useWorldPosAsVignetteCenter, duration, true);
    }
}
