/*
 * Animates a vertex point light on this object for duration seconds after each particle system
 * start. After the optional delay, it takes an existing C4VertexPointLight or adds one. Each frame
 * it scales the base intensity, color and radii by curves and a gradient sampled at the elapsed
 * fraction. At the end it destroys the light component.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("IxriTro/ParticleTriggerEffects/C4PointLightAnimator")]
public class C4PointLightAnimator : C4_ParticleSystemPlayEvent
{
    public float intensity = 1;
    public AnimationCurve intensityCurve = AnimationCurve.Linear(0, 1, 1, 0);

    public Gradient colorAnimation;
    public Color color = Color.white;

    public float fullIntensityRadius;
    public AnimationCurve fullIntensityRadiusCurve = AnimationCurve.Linear(0, 1, 1, 1);

    public float fallOffRange = 2;
    public AnimationCurve fallOffRangeCurve = AnimationCurve.Linear(0, 1, 1, 1);

    [Range(0,1)]
    public float affectCharPercentage = 0.5f;

    public float delay;
    public float duration = 1;

    private C4VertexPointLight pointLight;

    protected override IEnumerator particleSystemStartEventOverrideCoroutine()
    {
        // add some delay for some case
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // get pointlight
        if (!pointLight)
        {
            pointLight = GetComponent<C4VertexPointLight>();
        }

        if (!pointLight)
        {
            pointLight = gameObject.AddComponent<C4VertexPointLight>();
        }


        // main execution

        float timePassed = 0;
        // The <= lets the last sample reach t = 1. With duration 1 and 0.25 s frames, it updates
        // at 0, 0.25, 0.5, 0.75 and 1.
        while (timePassed <= duration)
        {
            float timePassedNormalized01 = timePassed / duration;

            UpdatePointLight(timePassedNormalized01);

            timePassed += Time.deltaTime;

            yield return null;
        }

        // This destroys the component even when it was already on the object before the effect.
        // The cached reference is then cleared, so the next trigger finds or adds a light again.
        DestroyImmediate(pointLight);
        pointLight = null;
    }

    void UpdatePointLight(float t01)
    {
        pointLight.intensity = intensityCurve.Evaluate(t01) * intensity;

        // The gradient sample and the base color multiply channel by channel, alpha included.
        pointLight.color = colorAnimation.Evaluate(t01) * color;

        pointLight.fullIntensityRadius = fullIntensityRadiusCurve.Evaluate(t01) * fullIntensityRadius;

        pointLight.fallOffRange = fallOffRangeCurve.Evaluate(t01) * fallOffRange;

        // The character share is copied unchanged each frame; it has no curve.
        pointLight.affectDynamicCharPercentage = affectCharPercentage;


    }
}
