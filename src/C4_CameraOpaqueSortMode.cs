/*
 * Applies a requested opaque sort mode to the main camera. Update polls each frame and writes the
 * mode only when it differs from the last one applied.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class C4_CameraOpaqueSortMode : MonoBehaviour
{
    public OpaqueSortMode m_OpaqueSortMode;
    /// <summary>
    /// Starts at the enum's zero value, so requesting that value is never written to the camera.
    /// </summary>
    OpaqueSortMode current_OpaqueSortMode;
    void Update()
    {
        if (current_OpaqueSortMode != m_OpaqueSortMode)
        {
            Camera.main.opaqueSortMode = m_OpaqueSortMode;
            current_OpaqueSortMode = m_OpaqueSortMode;
        }
    }

    public void SetOpaqueSortMode(OpaqueSortMode targetOpaqueSortMode)
    {
        this.m_OpaqueSortMode = targetOpaqueSortMode;
    }

    /// <summary>
    /// The dropdown index is cast directly, so the option order must match the enum's integer
    /// values.
    /// </summary>
    public void SetOpaqueSortMode(int dropDownUIPassValue)
    {
        SetOpaqueSortMode((OpaqueSortMode)dropDownUIPassValue);
    }

}
