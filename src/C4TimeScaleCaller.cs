/*
 * When the particle-start hook fires, this rolls against triggerChance, optionally waits, and then
 * asks the post-process manager's misc effect manager for a time-scale dip. Because of the default
 * argument, any dip that is already running is replaced.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("IxriTro/ParticleTriggerEffects/C4TimeScaleCaller")]
public class C4TimeScaleCaller : C4_ParticleSystemPlayEvent
{
    public float delay;
    public float unscaledDuration = 0.5f;
    public float unscaledFadeOutDuration = 0.2f;
    [Range(0.01f,2f)]
    public float targetTimeScale = 0.2f;
    [Range(0f,1f)]
    public float triggerChance = 1f;
    protected override IEnumerator particleSystemStartEventOverrideCoroutine()
    {

        // Random.value lies in 0..1, so with triggerChance 0.3 about 70% of starts stop here.
        if (Random.value > this.triggerChance)
        {
            yield break;
        }

        if (delay > 0f)
        {
            // WaitForSeconds counts scaled time, unlike the realtime wait in the manager's
            // coroutine.
            yield return new WaitForSeconds(delay);
        }

        CSingleton<C4_PostProcessManager>.Instance.miscParticleTriggerEffectManager.CreateTimeScaleCoroutine
            (
                    this.targetTimeScale
                ,   this.unscaledDuration
                ,   this.unscaledFadeOutDuration
            );
    }
}
