/*
 * Drives a looping animation on the required vertex point light while this component is enabled.
 * OnEnable records the light's current intensity, color and falloff range, then starts a
 * coroutine. The coroutine plays the start curves once over startDuration, then repeats the loop
 * curves every loopOnceDuration without end. Each frame the recorded value is multiplied by the
 * fixed multiplier and the curve or gradient sample, so values never compound across frames.
 * OnDisable writes the recorded values back and stops the coroutine.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(C4VertexPointLight))]
public class C4PointLightLoopAnimator : MonoBehaviour {
    public float intensityMultiplier = 1;
    public float falloffRangeMultiplier = 1;
    public Color colorMultiplier = Color.white;

    [Header("start")]
    public float startDuration = 0.5f;
    public AnimationCurve startIntensityCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public Gradient startColorGradientMultiply;
    public AnimationCurve startFalloffRangeCurve = AnimationCurve.EaseInOut(0, 0.5f, 1, 1);

    [Header("middle loop")]
    public float loopOnceDuration = 1f;
    public AnimationCurve loopIntensityCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.5f), new Keyframe(1f, 1));
    public Gradient loopColorGradientMultiply;
    public AnimationCurve loopFalloffRangeCurve = AnimationCurve.Linear(0, 1, 1, 1);

    public C4VertexPointLight pointLight;

    Color originalColor;
    float originalFalloffRange;
    float originalIntensity;

    private void OnValidate()
    {
        // Caches the light whenever the component is edited in the inspector, so OnEnable normally
        // finds it already set.
        pointLight = GetComponent<C4VertexPointLight>();
    }

    private void OnEnable()
    {
        if (!pointLight)
        {
            Debug.LogWarning("No point light to animate, abort", gameObject);
            return;
        }

        // The originals are taken on each enable, so every animated frame scales from the light's
        // values at that moment.
        originalColor = pointLight.color;
        originalFalloffRange = pointLight.fallOffRange;
        originalIntensity = pointLight.intensity;

        coroutineRunning = StartCoroutine(animationMethod());
    }

    private void OnDisable()
    {
        pointLight.color = originalColor;
        pointLight.fallOffRange = originalFalloffRange;
        pointLight.intensity = originalIntensity;

        if (coroutineRunning != null)
        {
            StopCoroutine(coroutineRunning);
            coroutineRunning = null;
        }
    }


    /// <summary>
    /// Handle of the running animation, kept so OnDisable can stop exactly this coroutine. It stays
    /// null when OnEnable returned early.
    /// </summary>
    Coroutine coroutineRunning;
    IEnumerator animationMethod()
    {
        float startT01 = 0;
        while (startT01 <= 1)
        {
            updateUsingStartT01(startT01);

            // A startDuration of 0 makes the step infinite, so the phase ends after one update at
            // t = 0, followed by the explicit update at 1.
            startT01 += Time.deltaTime / startDuration;
            yield return null;
        }
        // Steps rarely land exactly on 1, so this pins the phase's end values. With 0.3 s frames
        // and startDuration 1, the loop samples about 0, 0.3, 0.6 and 0.9, and then this sets 1.
        updateUsingStartT01(1);

        yield return null;

        // loop
        while (true)
        {

            float loopT01 = 0;
            while (loopT01 <= 1)
            {
                updateUsingLoopT01(loopT01);

                loopT01 += Time.deltaTime / loopOnceDuration;
                yield return null;
            }

            // Each cycle shows the value at 1 and then restarts at 0, so any difference between a
            // curve's two ends appears as a jump. The default intensity curve is 1 at both ends
            // and dips to 0.5 midway.
            updateUsingLoopT01(1);

            yield return null;
        }
    }


    void updateUsingStartT01(float startT01)
    {
        pointLight.intensity = originalIntensity * intensityMultiplier * startIntensityCurve.Evaluate(startT01);
        pointLight.color = originalColor * colorMultiplier * startColorGradientMultiply.Evaluate(startT01);
        pointLight.fallOffRange = originalFalloffRange * falloffRangeMultiplier * startFalloffRangeCurve.Evaluate(startT01);
    }
    void updateUsingLoopT01(float loopT01)
    {
        pointLight.intensity = originalIntensity * intensityMultiplier * loopIntensityCurve.Evaluate(loopT01);
        pointLight.color = originalColor * colorMultiplier * loopColorGradientMultiply.Evaluate(loopT01);
        pointLight.fallOffRange = originalFalloffRange * falloffRangeMultiplier * loopFalloffRangeCurve.Evaluate(loopT01);
    }
}
