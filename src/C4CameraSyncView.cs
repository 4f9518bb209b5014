/*
 * Each LateUpdate, copies the followed camera's field of view, clip planes, projection type and
 * pose onto this camera. It can instead follow the UI camera's main camera, skipping frames while
 * that singleton is absent. For planar reflection it can mirror the pose across a horizontal plane
 * at a set height.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class C4CameraSyncView : MonoBehaviour
{
  public Camera cameraToFollow;

  [Header("planar reflection use")]
  public bool flipAlongTargetWorldY;
  public float flipAlongTargetWorldYHeight = -0.012f;
  [Space(5)]
  public bool flipLocalRotationZ180;

  [Header("2DUI ZPrePass use")]
  public bool ignoreOther_followExactlyTo2DUICam;

  Camera cam;
  void LateUpdate()
  {
    if (!cam)
      cam = GetComponent<Camera>();

    if (ignoreOther_followExactlyTo2DUICam)
    {
      if (CSingleton<CBUI_Camera>.Instance)  // prevent null access
      {
        cameraToFollow = CSingleton<CBUI_Camera>.Instance.mainCamera;
      }
      else
      {
        // With no UI camera singleton the frame is skipped without a warning.
        return;
      }
    }

    if (!cameraToFollow)
    {
      Debug.LogWarning("camera to follow not assigned, abort sync");
      return;
    }

    cam.fieldOfView = cameraToFollow.fieldOfView;
    cam.nearClipPlane = cameraToFollow.nearClipPlane;
    cam.farClipPlane = cameraToFollow.farClipPlane;
    cam.orthographic = cameraToFollow.orthographic;
    cam.orthographicSize = cameraToFollow.orthographicSize;

    cam.transform.position = cameraToFollow.transform.position;
    cam.transform.rotation = cameraToFollow.transform.rotation;

    if (flipAlongTargetWorldY)
    {
      Vector3 currentCamPos = cam.transform.position;
      // Mirrors y about the plane: y' = 2h − y. Example: h = -0.012 and y = 5 give -0.024 − 5 =
      // -5.024.
      float dist = flipAlongTargetWorldYHeight - currentCamPos.y;
      float flippedY = currentCamPos.y + dist * 2f;

      Vector3 reflectedCamPos = currentCamPos;
      reflectedCamPos.y = flippedY;

      cam.transform.position = reflectedCamPos;

      Vector3 currentForward = cam.transform.forward;
      Vector3 reflectedForward = Vector3.Reflect(currentForward, Vector3.up);

      // LookAt along the reflected forward uses world up, so the roll comes out upright rather
      // than mirrored; the optional 180° turn about local Z flips it.
      cam.transform.LookAt(reflectedCamPos + reflectedForward);
      if (flipLocalRotationZ180)
        cam.transform.Rotate(0, 0, 180);
    }
  }
}
