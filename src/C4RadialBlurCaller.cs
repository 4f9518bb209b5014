/*
 * After a particle system start and a delay, this fills a new radial blur data set with the
 * duration, intensity, intensity curve and sample quality. It then asks the post-process manager
 * for a radial blur centered on this object's position.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("IxriTro/ParticleTriggerEffects/C4RadialBlurCaller")]
public class C4RadialBlurCaller : C4_ParticleSystemPlayEvent
{
    public C4WSPostProcessMaterialControl.RadialBlurQuality quality = C4WSPostProcessMaterialControl.RadialBlurQuality.x7;
    public float delay;
    public float duration = 1;
    public float intensity = 1f;
    /// <summary>
    /// The default eases from 1 down to 0 across the effect.
    /// </summary>
    public AnimationCurve intensityCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);


    protected override IEnumerator particleSystemStartEventOverrideCoroutine()
    {
        yield return new WaitForSeconds(delay);

        C4WSPostProcessMaterialControl.RadialBlurDataSet dataset = new C4WSPostProcessMaterialControl.RadialBlurDataSet();

        dataset.duration = duration;
        dataset.intensity = intensity;
        dataset.intensityCurve = intensityCurve;
        dataset.quality = quality;


        CSingleton<C4_PostProcessManager>.Instance.CreateRadialBlur(transform.position, dataset);
    }
}
