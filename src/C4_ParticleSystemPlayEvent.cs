using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(ParticleSystem))]
public abstract class C4_ParticleSystemPlayEvent : MonoBehaviour
{
    ParticleSystem ps;
    bool previousParticleSystemIsEmitting;

    protected bool isEventReadyToTrigger = true;

    protected abstract IEnumerator particleSystemStartEventOverrideCoroutine();

    private void OnDisable()
    {
        // Disabling stops running coroutines and the particle system, so allow the event to
        // trigger again and count the next play as a start.
        isEventReadyToTrigger = true;
        previousParticleSystemIsEmitting = false;
    }

    private void Update()
    {
        if (!ps)
        {
            ps = GetComponent<ParticleSystem>();
        }
            
        var newIsEmitting = ps.isPlaying;

        if (newIsEmitting != previousParticleSystemIsEmitting && newIsEmitting)
        {
            // A restart while the previous event is still running is ignored, not queued.
            if (isEventReadyToTrigger)
            {
                StartCoroutine(particleSystemStartEventCoroutine());
            }
        }

        previousParticleSystemIsEmitting = newIsEmitting;
    }

    IEnumerator particleSystemStartEventCoroutine()
    {
        // Blocks new triggers until the subclass coroutine ends. If that coroutine is stopped
        // early while the object stays enabled, the flag stays false.
        isEventReadyToTrigger = false;

        yield return StartCoroutine(particleSystemStartEventOverrideCoroutine());

        isEventReadyToTrigger = true;
    }
}
