/*
 * Starts a shock wave by copying its size, width, intensity, duration and curves into a settings
 * set. It passes spawnPosition as given; this object's transform position is not used.
 */
using UnityEngine;

public class CB_VictorySpawnShockWave : MonoBehaviour
{
// Properties

    public float duration = 1;
    public float intensity = 1;
    public float width = 1;
    public float size = 1;
	public Vector2 spawnPosition = Vector2.zero;
	public float delay;

// Control Stuff

    public AnimationCurve intensityCurve;
    public AnimationCurve radiusCurve;
    public AnimationCurve widthCurve;

    public void VfxStartNow()
    {
        var settings = new C4WSPostProcessMaterialControl.ShockWaveDataSet();
        settings.duration = duration;
        settings.intensity = intensity;
        settings.width = width;
        settings.size = size;
        settings.intensityCurve = intensityCurve;
        settings.radiusCurve = radiusCurve;
        settings.widthCurve = widthCurve;

        C4_PostProcessManager.Instance.postprocessMaterialScript.CreateShockWaveUsingDirectNdcPos(
            spawnPosition,
            settings
            );
    }
}
