/*
 * Starts a radial blur at this object's world position by copying its duration, intensity, curve
 * and quality into a settings set for the post-process manager.
 */
using UnityEngine;

public class CB_VictorySpawnRadialBlur : MonoBehaviour
{
	public float duration = 1;
	public float intensity = 1;
	/// <summary>
	/// By default intensity eases from 1 down to 0 over the effect.
	/// </summary>
	public AnimationCurve intensityCurve = AnimationCurve.EaseInOut(0, 1f, 1, 0);
	public C4WSPostProcessMaterialControl.RadialBlurQuality quality = C4WSPostProcessMaterialControl.RadialBlurQuality.x7;
	public float delay;

	public void VfxStartNow()
	{
		var settings = new C4WSPostProcessMaterialControl.RadialBlurDataSet();
		settings.duration = this.duration;
		settings.intensity = this.intensity;
		settings.intensityCurve = this.intensityCurve;
		settings.quality = this.quality;
		
		C4_PostProcessManager.Instance.CreateRadialBlur(transform.position, settings);
	}
}
