/*
 * Plays the named Animator state as soon as the particle system starts, with no delay.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("IxriTro/ParticleTriggerEffects/C4PlayAnimationWhenParticleStart")]
public class C4PlayAnimationWhenParticleStart : C4_ParticleSystemPlayEvent
{
    public Animator targetAnimator;
    public string StateName;

    protected override IEnumerator particleSystemStartEventOverrideCoroutine()
    {
        targetAnimator.Play(StateName);

        // This one-frame yield keeps the base class from triggering again until the next frame.
        yield return null;
    }
}
