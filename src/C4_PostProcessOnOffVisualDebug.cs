/*
 * Shows an on-screen panel of colored boxes reporting which post-process, reflection, bloom and
 * color features are active, and how many vertex point lights are live. A button toggles the
 * panel. References to the managers are fetched from singletons on first display and cached. Green
 * means the flag is true and black means false.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class C4_PostProcessOnOffVisualDebug : MonoBehaviour {

    /// <summary>
    /// When false, OnGUI returns before drawing even the toggle button.
    /// </summary>
    public bool shouldShow = true;

    C4GeneralPostProcessFramework framework;
    C4WSPostProcessMaterialControl materialControl;
    C4PlanarReflectionRender planarrRenderer;
    C4VertexPointLightManager pointLightManager;
    /// <summary>
    /// Flipped by the button each time it is clicked; the panel starts hidden.
    /// </summary>
    bool shouldRender;

    void OnGUI()
    {
        if (!shouldShow)
        {
            return;
        }

        // Anchored 120 px from the right edge, so it stays on screen at any width.
        bool gButtonResult = GUI.Button(new Rect(Screen.width - 120, 150, 110, 50), "Culling Debugger");

        if (gButtonResult)
        {
            shouldRender = !shouldRender;
        }

        // While hidden, nothing below runs, so no singleton lookups happen.
        if (!shouldRender)
        {
            return;
        }

        //init release
        if (!framework)
        {
            // Each reference is fetched once and kept. Unity's bool test is false for a destroyed
            // object, so a destroyed component is looked up again on the next draw.
            framework = CSingleton<C4_PostProcessManager>.Instance.postprocesFrameworkScript;
        }

        if (!materialControl)
        {
            materialControl = CSingleton<C4_PostProcessManager>.Instance.postprocessMaterialScript;
        }

        if (!planarrRenderer)
        {
            planarrRenderer = CSingleton<C4_PostProcessManager>.Instance.planarReflectionScript;
        }

        if (!pointLightManager)
        {
            pointLightManager = CSingleton<C4VertexPointLightManager>.Instance;
        }

        //bloom, full screen PostProcess state
        GUI.color = framework.shouldTogglePostProcess() ? Color.green : Color.black;
        // Each GUI.color assignment colors only the boxes drawn after it, until the next
        // assignment.
        GUI.Box(new Rect(20, 100, 200, 20), "shouldTogglePostProcess");

        GUI.color = planarrRenderer.shouldRenderPlanarReflection ? Color.green : Color.black;
        GUI.Box(new Rect(20, 120, 200, 20), "shouldRenderPlanarReflection");

        // The bloom renderer is read from its own singleton on every draw instead of being cached.
        GUI.color = CSingleton<C4BloomDepthRTRenderer>.Instance.final_isAnyBloomPartNeeded() ? Color.green : Color.black;
        GUI.Box(new Rect(20, 200, 200, 20), "isAnyBloomPartNeeded");

        GUI.color = CSingleton<C4BloomDepthRTRenderer>.Instance.FinalShouldRenderLDRExtraction ? Color.green : Color.black;
        // The x of 30 instead of 20 indents the bloom sub-flags under isAnyBloomPartNeeded.
        GUI.Box(new Rect(30, 220, 200, 20), "isLDRExtractionNeeded");

        GUI.color = framework.BloomCullingManagerScript.ReallyNeed_renderViewSpaceDepthInBloomRTAlpha ? Color.green : Color.black;
        GUI.Box(new Rect(30, 240, 200, 20), "ReallyNeed_renderViewSpaceDepthInBloomRTAlpha");

        GUI.color = framework.BloomCullingManagerScript.ReallyNeed_reRenderAnyBloomOcculdersDepth ? Color.green : Color.black;
        GUI.Box(new Rect(30, 260, 200, 20), "ReallyNeed_reRenderAnyBloomOcculdersDepth");

        GUI.color = framework.BloomCullingManagerScript.ReallyNeed_renderAnyActualBloomObject ? Color.green : Color.black;
        GUI.Box(new Rect(30, 280, 200, 20), "ReallyNeed_renderAnyActualBloomObject");


        GUI.color = materialControl.IsColorCorrectionUsing ? Color.green : Color.black;
        GUI.Box(new Rect(20, 300, 200, 20), "IsColorCorrectionUsing");

        GUI.color = materialControl.IsColorTintBrightnessVignetteUsing ? Color.green : Color.black;
        GUI.Box(new Rect(20, 320, 200, 20), "IsColorTintBrightnessVignetteUsing");

        GUI.color = materialControl.IsRadialBlurCoroutineUsing ? Color.green : Color.black;
        GUI.Box(new Rect(20, 340, 200, 20), "IsRadialBlurCoroutineUsing");

        GUI.color =materialControl.isShockWaveAffectingRenderingNow() ? Color.green : Color.black;
        GUI.Box(new Rect(20, 360, 200, 20), "isShockWaveAffectingRenderingNow");

        GUI.color = materialControl.isScreenMxNPlaneNeeded() ? Color.green : Color.black;
        GUI.Box(new Rect(20, 380, 200, 20), "isScreenMxNPlaneNeeded");

        //light
        List<C4VertexPointLight> tempList = pointLightManager.ActiveVertexPointLightList;
        // This one color applies to the label and to every light box after it.
        GUI.color = tempList.Count > 0 ? Color.green : Color.black;

        GUI.Label(new Rect(20 , 420, 100, 20), "point light");

        for (int i = 0; i < tempList.Count; i++)
        {
            // One empty 20 px box per active light, placed left to right from x = 120; for
            // example, the third light sits at x = 160.
            GUI.Box(new Rect(120 + 20 * i, 420, 20, 20), string.Empty);
        }
    }
}
