/*
 * Starts a color tint, brightness and vignette effect by passing its curves, duration and own
 * world position to the post-process manager.
 */
using UnityEngine;

public class CB_VictoryColorTintBrightnessVignetteCaller : MonoBehaviour
{
    public Gradient colorTintCurve;
    public float brightness = 1;
    /// <summary>
    /// By default brightness eases from 2 to 1, sharpness stays 0, darkness stays 50 and strength
    /// fades from 1 to 0, all over normalized time 0 to 1.
    /// </summary>
    public AnimationCurve normalizedBrightnessCurve = AnimationCurve.Linear(0, 2, 1, 1);
    [Tooltip("-100(soft) ~ 100(hard)")]
    public AnimationCurve vignetteSharpnessCurve = AnimationCurve.Linear(0, 0, 1, 0);
    [Tooltip("0(no effect) ~ 100(strong effect even near center), just like threshold offset")]
    public AnimationCurve vignetteDarknessCurve = AnimationCurve.Linear(0, 50, 1, 50);
    [Tooltip("final lerp 0~1, usually use to fadeout at the end")]
    public AnimationCurve effectStrength = AnimationCurve.Linear(0, 1, 1, 0);

    public float duration = 0.5f;
    [Tooltip("vignette center = caller's world pos?")]
    public bool useWorldPosAsVignetteCenter = true;
    public float delay;

    public void VfxStartNow()
    {
        C4_PostProcessManager.Instance.postprocessMaterialScript.CreateColorTintBrightnessVignette(
            colorTintCurve,
            brightness,
            normalizedBrightnessCurve,
            vignetteSharpnessCurve,
            vignetteDarknessCurve,
            effectStrength,
            transform.position,
            useWorldPosAsVignetteCenter,
            duration,
            true
            );
    }
}
