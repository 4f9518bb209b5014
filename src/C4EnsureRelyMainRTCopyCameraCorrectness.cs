/*
 * Every frame, edit mode included, forces this camera off and resets it to fixed settings: no
 * clear, the chosen culling mask, depth 0, no occlusion culling, no HDR and the player-settings
 * path, so it never renders on its own.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class C4EnsureRelyMainRTCopyCameraCorrectness : MonoBehaviour 
{
  public LayerMask forceCullingMask;
  Camera cam;
  
  void Update () 
  {
    if (!cam)
      cam = GetComponent<Camera>();

    cam.enabled = false;
    cam.clearFlags = CameraClearFlags.Nothing;
    cam.cullingMask = (int)forceCullingMask;
    cam.depth = 0;
    cam.useOcclusionCulling = false;
    cam.hdr = false;
    cam.renderingPath = RenderingPath.UsePlayerSettings;
  }
}
