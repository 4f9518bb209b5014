/*
 * Around each render by this camera, points its target at the wrapper manager's texture when a
 * manager exists, then restores the texture captured at Start.
 */
using UnityEngine;
[RequireComponent(typeof(Camera))]
public class C4CameraTargetTextureRedirectToWrapper : MonoBehaviour {
    RenderTexture originalTargetTexture;
    Camera cam;
    void Start() {
        cam = GetComponent<Camera>();
        originalTargetTexture = cam.targetTexture;
    }
    void OnPreRender() {
        if(C4FrameBufferWrapperRTManager.Instance) {
            cam.targetTexture = C4FrameBufferWrapperRTManager.Instance.CorrectFrameBufferRT;
        }

    }

    void OnPostRender() {
        cam.targetTexture = originalTargetTexture;
    }
}
