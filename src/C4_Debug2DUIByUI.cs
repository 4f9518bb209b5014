/*
 * UI toggle handlers: one enables or disables the 2D UI camera, the other sets whether the main
 * camera renders 3D UI.
 */
using UnityEngine;

public class C4_Debug2DUIByUI : MonoBehaviour
{
public void SetToggleOnOffUI (bool toggleValue)
{
CSingleton<CBUI_Camera>.Instance.mainCamera.enabled = toggleValue;
}

public void SetToggleOnOff3DUI (bool toggleValue)
{
CSingleton<C4CameraCullingMaskManager>.Instance.shouldMainCameraRender3DUI = toggleValue;
}
}
