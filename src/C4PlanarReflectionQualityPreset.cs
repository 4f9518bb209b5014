/*
 * Holds planar reflection quality choices as an asset: the refraction color flag, render-texture
 * downsample, layer limiting, MSAA level and frame skipping.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ZOPlanarReflectionQualityPreset", menuName = "ZOPlanarReflectionQualityPreset", order = 1)]
public class C4PlanarReflectionQualityPreset : ScriptableObject
{
    public bool allowRefractSurfaceColor;
    /// <summary>
    /// The Range limit applies only in the inspector.
    /// </summary>
    [Range(0,5)]
    public int planarReflectionRTDownSample = 1;
    public bool planarLimitRenderBySceneLayer = true;

    [Tooltip("DO NOT set to x8,x8 will cause bug, but x4 will not, not sure why.")]
    public C4_MSAA_Manager.MSAAQuality planarRTMSAA = C4_MSAA_Manager.MSAAQuality.Off; // do not set to high, will make planar weird
    public bool allowSkipFrame = true;
}
