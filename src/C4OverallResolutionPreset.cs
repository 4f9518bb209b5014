/*
 * Holds two resolution values as an asset. The Range limits bind only the inspector, not code that
 * writes the fields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ZOOverallResolutionPreset", menuName = "ZOOverallResolutionPreset", order = 1)]
public class C4OverallResolutionPreset : ScriptableObject
{
    [Range(0, 1)]
    public float screenResolutionLerp_720to1080p;

    [Range(0.8f, 1)]
    public float mainRTResolution = 0.8f;
}
