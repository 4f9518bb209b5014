/*
 * On each particle system start picked up by the base class, this waits delay seconds. It then
 * hands both offset curves and the duration to the bloom routine of the post-process manager's
 * misc effect manager.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("IxriTro/ParticleTriggerEffects/C4BloomParamCaller")]
public class C4BloomParamCaller : C4_ParticleSystemPlayEvent
{
    /// <summary>
    /// Both curves default to falling linearly from 10 to 0 over their 0..1 time range.
    /// </summary>
    public AnimationCurve realBrightnessOffsetCurve = AnimationCurve.Linear(0,10,1,0);
    public AnimationCurve realSoftnessOffsetCurve = AnimationCurve.Linear(0,10,1,0);
    public float delay;
    public float duration = 1;



    protected override IEnumerator particleSystemStartEventOverrideCoroutine()
    {
        // add some delay for some case
        yield return new WaitForSeconds(delay);

        // main execution
        CSingleton<C4_PostProcessManager>.Instance.miscParticleTriggerEffectManager.CreateBloomSettingCoroutine(realBrightnessOffsetCurve, realSoftnessOffsetCurve, duration, true);
    }
}
