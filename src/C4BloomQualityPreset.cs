/*
 * Stores one bloom quality level as an editor-created asset. When a misc graphics preset that
 * references it is applied, ApplyMiscQualityPreset copies its fields onto the bloom renderer; a
 * preset with no bloom asset switches bloom off instead.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ZOGBloomQualityPreset", menuName = "ZOGBloomQualityPreset", order = 1)]
public class C4BloomQualityPreset : ScriptableObject {
    public bool allowOnlyUnlimitedtimeBloomObject = false;
    [Tooltip("remove bloom color banding in iOS")]
    public bool bloomRTForceRGBA32 = false;
    [Range(0,2)]
    public int rawBloomRTDownScale = 2;
    public bool allowRenderLDRExtraction = false;

    [Range(0, 1)]
    public int bloomBluringDownScale = 1;
    [Range(0, 3)]
    public int bloomSkipPingPongBlurCount = 3;
    [Range(1, 2)]
    [Tooltip("only set to 2 if skip more than 2 pingpong blur")]
    public int bloomDownSample4TapOffset = 1;

    [Header("UE4 bloom setting")]
    [Tooltip("the lower the faster, but bloom may flicker if too low(90 is a good minimum)")]
    [Range(45, 1080)]
    public int UE4BloomPipelineStartWidth = 90;
    [Tooltip("end up, without the circle filter, we can still make bloom using just billinear samplings")]
    public bool UE4Bloom_NoBlurFastPath = false;
    [Tooltip("reduce the height of bloom filter tree(will decrease intensity)")]
    public int UE4BloomFilterTreeHeightOffset = 0;
    [Tooltip("if reduce height of bloom filter tree, intensity will decrease. Use this float to correct it(e.g. -1 height = +25% intensity")]
    public float UE4UpSampleIntensityCorrectionMul = 1;
}
