/*
 * Each frame copies the global fog color into the camera's background color.
 */
using UnityEngine;
using CALDAREX;
public class C4_SetMainCameraClearColorToFogColor : MonoBehaviour {
    public Camera mainCamera;
	void Update () {
        mainCamera.backgroundColor= CSingleton<C4_EnviromentGraphicsManager>.Instance.globalFogColor;
    }
}
