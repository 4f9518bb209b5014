/*
 * Each frame, sets the assigned camera's culling mask to one of two layer sets, depending on
 * whether 3D UI should render.
 */
using UnityEngine;
public class C4CameraCullingMaskManager : CSingleton<C4CameraCullingMaskManager> {
    public LayerMask mainCameraNormal;
    public LayerMask mainCameraExclude3DUI;
    public Camera mainCamera;

    public bool shouldMainCameraRender3DUI = true;

    void Update () {
        if (shouldMainCameraRender3DUI)
            mainCamera.cullingMask = mainCameraNormal;
        else
            mainCamera.cullingMask = mainCameraExclude3DUI;
    }
}
