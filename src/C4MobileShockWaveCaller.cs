/*
 * After a particle system start and a delay, this packs the duration, the scales and three curves
 * into a new shock wave data set. It then asks the post-process manager for a screen-space shock
 * wave at this object's position.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("IxriTro/ParticleTriggerEffects/C4MobileShockWaveCaller")]
public class C4MobileShockWaveCaller : C4_ParticleSystemPlayEvent
{
    public AnimationCurve intensityCurve;
    public AnimationCurve radiusCurve;
    public AnimationCurve widthCurve;

    public float delay;
    public float duration = 1;
    public float intensity = 1f;
    public float width = 1;
    public float size= 1f;

    protected override IEnumerator particleSystemStartEventOverrideCoroutine()
    {
        yield return new WaitForSeconds(delay);

        // A fresh data set is built on each trigger, so inspector edits made between plays are
        // picked up by the next play.
        C4WSPostProcessMaterialControl.ShockWaveDataSet dataSet = new C4WSPostProcessMaterialControl.ShockWaveDataSet();
        dataSet.duration = duration;
        dataSet.intensity = intensity;
        dataSet.width = width;
        dataSet.size = size;
        dataSet.intensityCurve = intensityCurve;
        dataSet.radiusCurve = radiusCurve;
        dataSet.widthCurve = widthCurve;

        // The position is read after the delay, not at the moment the particle system began
        // playing.
        CSingleton<C4_PostProcessManager>.Instance.CreateScreenSpaceVertexShockWave(transform.position, dataSet);

    }
}
