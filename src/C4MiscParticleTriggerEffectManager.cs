/*
 * Runs three independent timed screen effects as coroutines on this component: bloom intensity and
 * softness offsets driven by curves, a game time-scale dip that fades back to 1, and an
 * environment tint driven by a gradient. Each effect has its own running flag and coroutine
 * handle. Its Create method either refuses while one is running or stops the old one and starts
 * the new one. Each coroutine writes its values into scene singletons once per frame and restores
 * a neutral value when it ends.
 */
using System.Collections;
using UnityEngine;
using CALDAREX;

public class C4MiscParticleTriggerEffectManager : MonoBehaviour
{
    private bool isBloomSettingCoroutineRunning;
    private Coroutine runningBloomSettingCoroutine;

    private bool isTimeScaleCoroutineRunning;
    private Coroutine runningTimeScaleCoroutine;

    private bool isEnviTintCoroutineRunning;
    private Coroutine runningEnviTintCoroutine;


    /// <summary>
    /// By default a new request replaces a running one; passing false makes the call a logged no-op
    /// while one is still running.
    /// </summary>
    public void CreateBloomSettingCoroutine(AnimationCurve realBloomIntensityOffset, AnimationCurve realBloomSoftnessOffset, float duration, bool stopAllBloomSettingCoroutineAndStartThis = true)
    {
        if (isBloomSettingCoroutineRunning)
        {
            if (!stopAllBloomSettingCoroutineAndStartThis)
            {
                Debug.Log("BloomSettingCoroutine is still using, caller decided to abort. please wait until previous BloomSettingCoroutine finish");
                return;
            }
            else
            {
                // The stopped coroutine never reaches its reset lines, but the new one overwrites
                // the offsets on its first frame before it yields.
                this.StopCoroutine(this.runningBloomSettingCoroutine);
            }
        }

        this.runningBloomSettingCoroutine = this.StartCoroutine(this.goThoughOneBloomSettingCoroutine(realBloomIntensityOffset, realBloomSoftnessOffset, duration));
    }


    private IEnumerator goThoughOneBloomSettingCoroutine(AnimationCurve realBloomIntensityOffset, AnimationCurve realBloomSoftnessOffset, float duration)
    {

        C4GeneralPostProcessFramework postProcessFramework = C4_PostProcessManager.Instance.postprocesFrameworkScript;
        C4BloomDepthRTRenderer bloomDepthRenderer = C4BloomDepthRTRenderer.Instance;

        isBloomSettingCoroutineRunning = true;
        float currentTime = 0;
        while (currentTime < duration)
        {
            // Time is advanced before sampling, so the first sample is past 0 and the last can
            // pass 1. With duration 1 and frames of 0.3 s, the curves are read at 0.3, 0.6, 0.9
            // and 1.2.
            currentTime += Time.deltaTime;

            float normalizedTime = currentTime / duration;

            float realBloomIntensityOffsetFinalValue = realBloomIntensityOffset.Evaluate(normalizedTime);
            float realBloomSoftnessOffsetFinalValue = realBloomSoftnessOffset.Evaluate(normalizedTime);

            bloomDepthRenderer.realBloomIntensityOffset = realBloomIntensityOffsetFinalValue;
            bloomDepthRenderer.realBloomSoftnessOffset = realBloomSoftnessOffsetFinalValue;

            yield return null;

        }

        // Once the duration has elapsed, both offsets go back to zero, so the effect leaves no
        // residue.
        bloomDepthRenderer.realBloomIntensityOffset = 0;
        bloomDepthRenderer.realBloomSoftnessOffset = 0;
        isBloomSettingCoroutineRunning = false;
    }


    public void CreateTimeScaleCoroutine(float targetTimeScale, float unscaledDuration, float unscaledFadeOutDuration, bool stopAllTimeScaleCoroutineAndStartThis = true)
    {
        if (isTimeScaleCoroutineRunning)
        {
            if (!stopAllTimeScaleCoroutineAndStartThis)
            {
                Debug.Log("TimeScaleCoroutine is still using, caller decided to abort. please wait until previous TimeScale finish");
                return;
            }
            else
            {
                this.StopCoroutine(this.runningTimeScaleCoroutine);
            }
        }

        this.runningTimeScaleCoroutine = this.StartCoroutine(this.goThoughOneTimeScaleCoroutine(targetTimeScale, unscaledDuration, unscaledFadeOutDuration));
    }

    private IEnumerator goThoughOneTimeScaleCoroutine(float targetTimeScale, float unscaledDuration, float unscaledFadeOutDuration)
    {
        isTimeScaleCoroutineRunning = true;
        // The target scale applies immediately and is held for unscaledDuration real seconds;
        // WaitForSecondsRealtime ignores time scaling, so a slow scale does not lengthen the hold.
        CB_Manager.GameTime.timeScale = targetTimeScale;
        if (unscaledDuration>0)
        {
            yield return new WaitForSecondsRealtime(unscaledDuration);
        }


        float t01 = 0;
        while (t01<1)
        {
            // Lerps from the target back to 1. For example, with target 0.2, fade 0.2 s and 0.05 s
            // frames, t01 steps by 0.25 and the scale goes 0.2, 0.4, 0.6, 0.8, then 1 after the
            // loop.
            CB_Manager.GameTime.timeScale = Mathf.Lerp(targetTimeScale,1,t01);

            // Uses unscaled frame time, so the fade length is in real seconds. If
            // unscaledFadeOutDuration is 0, the step becomes infinite and the loop ends after one
            // frame spent at the target scale.
            t01 += Time.unscaledDeltaTime / unscaledFadeOutDuration;
            yield return null;
        }
        CB_Manager.GameTime.timeScale = 1;

        isTimeScaleCoroutineRunning = false;
    }



    public void CreateEnviTintCoroutine(Gradient colorOverTime, float duration, bool stopAllEnviTintCoroutineAndStartThis = true)
    {
        if (isEnviTintCoroutineRunning)
        {
            if (!stopAllEnviTintCoroutineAndStartThis)
            {
                Debug.Log("EnviTint is still using, caller decided to abort. please wait until previous EnviTint finish");
                return;
            }
            else
            {
                this.StopCoroutine(this.runningEnviTintCoroutine);
            }
        }

        this.runningEnviTintCoroutine = this.StartCoroutine(this.goThoughOneEnviTintCoroutine(colorOverTime,duration));
    }


    private IEnumerator goThoughOneEnviTintCoroutine(Gradient colorOverTime, float duration)
    {
        isEnviTintCoroutineRunning = true;
        float timePassed = 0;

        C4_EnviromentGraphicsManager enviManager = CSingleton<C4_EnviromentGraphicsManager>.Instance;
        C4PlanarReflectionRender planarManager = CSingleton<C4PlanarReflectionRender>.Instance;

        // The test is <=, so the gradient is sampled at timePassed/duration from 0 upward and each
        // frame's color also reaches the planar reflection clear tint.
        while (timePassed<=duration)
        {
            Color color = colorOverTime.Evaluate(timePassed / duration);
            enviManager.globalEffectEnviTintColor = color;
            //this also affected the planar reflection
            planarManager.planarReflectionCameraClearColorExtraTintForEnviTint = color;
            timePassed += Time.deltaTime;
            yield return null;
        }

        // Restores a neutral white tint on the environment manager when the gradient has finished.
        enviManager.globalEffectEnviTintColor = Color.white;
        isEnviTintCoroutineRunning = false;
    }
}
