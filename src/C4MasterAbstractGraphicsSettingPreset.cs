/*
 * Stores one bundle of graphics choices as an asset: the resolution, MSAA and misc presets, the
 * two frame-rate flags, and whether dynamic resolution is allowed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "__ZOMasterAbstractGraphicsSettingPreset", menuName = "__ZOMasterAbstractGraphicsSettingPreset", order = 1)]
public class C4MasterAbstractGraphicsSettingPreset : ScriptableObject
{
    public C4_GraphicsSettingForPlayer.OverallResolutionPreset resolution;
    public C4_MSAA_Manager.MSAAQuality MSAA;
    public C4_GraphicsSettingForPlayer.MiscQualityPreset miscQualityPreset;
    [Header("fps")]
    public bool internalFinalAlwaysForce30FPSNoMatterWhatCondition;
    public bool shouldCap30FPS = true;
    [Header("Dynamic resolution")]
    public bool allowDynamicResolution = true;

    /// <summary>
    /// Copies every field from the given preset one by one, so any field added to the class must be
    /// added here too. A null argument throws.
    /// </summary>
    public void CopyFrom(C4MasterAbstractGraphicsSettingPreset from)
    {
        resolution = from.resolution;
        MSAA = from.MSAA;
        miscQualityPreset = from.miscQualityPreset;

        internalFinalAlwaysForce30FPSNoMatterWhatCondition = from.internalFinalAlwaysForce30FPSNoMatterWhatCondition;
        shouldCap30FPS = from.shouldCap30FPS;
        allowDynamicResolution = from.allowDynamicResolution;
    }
}
