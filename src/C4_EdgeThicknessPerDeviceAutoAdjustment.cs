/*
 * Runs in edit and play mode and publishes a global shader edge-thickness multiplier only when the
 * toggle changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class C4_EdgeThicknessPerDeviceAutoAdjustment : MonoBehaviour {
    public bool autoAdjustEdgeThickness;

    /// <summary>
    /// This starts false, so a component that begins with the toggle off never sets the global.
    /// </summary>
    bool previousAutoAdjust;

	// Update is called once per frame
	void Update ()
    {
        if (previousAutoAdjust != autoAdjustEdgeThickness)
        {
            float multiplier = 1;
            if (autoAdjustEdgeThickness)
            {
                // The formula is 2^(dpi/96)/2. For example, 96 dpi gives 1, 192 gives 2, and 480
                // gives 16, which is clamped to 5.05. A dpi of 0 gives 0.5, which is raised to 1.
                multiplier = Mathf.Clamp(Mathf.Pow(2, Screen.dpi / 96) / 2.0f, 1, 5.05f);
            }

            Shader.SetGlobalFloat("_GlobalEdgeThicknessDPIMultiplier", multiplier);


            previousAutoAdjust = autoAdjustEdgeThickness;
        }  
    }
}
