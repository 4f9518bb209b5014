/*
 * Tints the environment when the particle system starts. After an optional delay, it hands the
 * color gradient and the duration to the environment tint routine of the misc effect manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[DisallowMultipleComponent]
[AddComponentMenu("IxriTro/ParticleTriggerEffects/C4EnviTintOverTimeCalller")]
public class C4EnviTintOverTimeCalller : C4_ParticleSystemPlayEvent {


    public Gradient colorOverTime;
    public float delay;
    public float duration = 1;


    protected override IEnumerator particleSystemStartEventOverrideCoroutine()
    {
        // A zero or negative delay skips the wait, so the call runs in the same frame the
        // coroutine starts.
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // main execution
        CSingleton<C4_PostProcessManager>.Instance.miscParticleTriggerEffectManager.CreateEnviTintCoroutine(colorOverTime, duration, true);
    }
}
