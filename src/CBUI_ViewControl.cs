/*
 * Camera control for the battle view. It runs only while the component is enabled, which
 * StartViewControl and StopViewControl toggle. With no UI overlay, one pointer drags the camera so
 * the floor point under it stays fixed. Two touches also zoom and rotate, relative to values
 * captured when the gesture began. During a drag the position is clamped to the camera bound; once
 * the overlay appears or the button is released, the camera eases back to 1 unit inside it. A
 * follow target, when set, pulls the camera toward it every frame.
 */
using System;
using System.Linq;
using UnityEngine;

public class CBUI_ViewControl : CSingleton<CBUI_ViewControl>
{
    /// <summary>
    /// Pointer position when the two-touch gesture began, relative to the UI camera.
    /// </summary>
    Vector3 screenPos;
    float zoomLevel;
    float rotOffset;
    /// <summary>
    /// Floor point that the drag keeps under the pointer.
    /// </summary>
    Vector3 floorPos;

    /// <summary>
    /// Finger distance when the gesture began; 0 means no baseline has been captured yet.
    /// </summary>
    float touchLength = 0;
    float touchAngle = 0;

    Transform followTrs = null;

    // Use this for initialization
    void Start()
    {
        // Starts disabled, so nothing moves until StartViewControl is called.
        StopViewControl();
    }

    // Update is called once per frame
    void Update()
    {
        if (! CGlobalManager.Instance.UIOverlay.HasOverlayItem)
        {
            Rect ssa = CBUI_Manager.Instance.m_SceneControlArea;

            if (Input.touchCount <= 1)
            {
                if (Input.GetMouseButton(0)) {
                    // Re-anchors on mouse-down, and also when touchLength is non-zero: on the
                    // frame a pinch ends, or the first frame after StartViewControl sets -1. This
                    // stops the camera jumping on those frames.
                    if (Input.GetMouseButtonDown(0) || touchLength != 0)
                    {
                        floorPos = CB_Camera.Instance.ToFloorPosition(Input.mousePosition);
                    }

                    // Drags only while the pointer lies inside the scene control area, tested in
                    // UI-camera-relative world coordinates.
                    if (ssa.Contains(CBUI_Camera.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition) - CBUI_Camera.Instance.transform.position))
                    {
                        // Subtracting how far the floor point under the pointer has moved keeps
                        // that floor point under the cursor.
                        CB_Camera.Instance.transform.position -= CB_Camera.Instance.ToFloorPosition(Input.mousePosition) - floorPos;
                    }

                    Vector3 pos = CB_Camera.Instance.transform.position;
                    Rect camBound = CB_CameraBound.Instance.CameraBound;
                    // The bound rect is read with x,y as its center and width/height as its full
                    // size. With x 0 and width 20, x is clamped to [-10, 10]; z uses y and height.
                    pos.x = Mathf.Min(pos.x, camBound.x + camBound.width / 2);
                    pos.x = Mathf.Max(pos.x, camBound.x - camBound.width / 2);
                    pos.z = Mathf.Min(pos.z, camBound.y + camBound.height / 2);
                    pos.z = Mathf.Max(pos.z, camBound.y - camBound.height / 2);
                    CB_Camera.Instance.transform.position = pos;
                }

                // Cleared every single-pointer frame, so the next two-touch frame captures a fresh
                // baseline.
                touchLength = 0;
                touchAngle = 0;
            }

            if (Input.touchCount > 1)
            {
                // The first two-touch frame records finger distance, angle, floor anchor and the
                // current zoom and rotation; later frames measure against these.
                if (touchLength == 0)
                {
                    touchLength = (Input.touches[0].position - Input.touches[1].position).magnitude;
                    touchAngle = Mathf.Atan2(Input.touches[0].position.y - Input.touches[1].position.y, Input.touches[0].position.x - Input.touches[1].position.x);
                    floorPos = CB_Camera.Instance.ToFloorPosition(Input.mousePosition);

                    zoomLevel = CB_Camera.Instance.m_cameraZoomLevel;
                    rotOffset = CB_Camera.Instance.m_cameraRotOffset;
                    screenPos = CBUI_Camera.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition) - CBUI_Camera.Instance.transform.position;
                }

                if (ssa.Contains(CBUI_Camera.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition) - CBUI_Camera.Instance.transform.position))
                {
                    CB_Camera.Instance.transform.position -= CB_Camera.Instance.ToFloorPosition(Input.mousePosition) - floorPos;
                }

                Vector3 pos = CB_Camera.Instance.transform.position;
                Rect camBound = CB_CameraBound.Instance.CameraBound;
                pos.x = Mathf.Min(pos.x, camBound.x + camBound.width / 2);
                pos.x = Mathf.Max(pos.x, camBound.x - camBound.width / 2);
                pos.z = Mathf.Min(pos.z, camBound.y + camBound.height / 2);
                pos.z = Mathf.Max(pos.z, camBound.y - camBound.height / 2);
                CB_Camera.Instance.transform.position = pos;

                if (Input.GetMouseButton(0) && ssa.Contains(screenPos))
                {
                    var p = CBUI_Camera.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition);

                    Vector3 offsetOffset = p - CBUI_Camera.Instance.transform.position - screenPos;

                    // Zoom is start − (current distance / start distance) + 1. Starting at 2,
                    // spreading the fingers to 1.5× gives 1.5, and pinching to half gives 2.5.
                    CB_Camera.Instance.m_cameraZoomLevel = zoomLevel - (Input.touches[0].position - Input.touches[1].position).magnitude / touchLength + 1;
                    float a = Mathf.Atan2(Input.touches[0].position.y - Input.touches[1].position.y, Input.touches[0].position.x - Input.touches[1].position.x);

                    // Rotation is the start offset plus the change in finger angle, in radians.
                    float ad = a - touchAngle;
                    // Wraps the angle change once when it falls below -π or rises above π, so
                    // crossing the atan2 seam does not spin the camera almost a full turn.
                    if (ad < -Mathf.PI)
                    {
                        ad += Mathf.PI * 2;
                    }
                    else if (ad > Mathf.PI)
                    {
                        ad -= Mathf.PI * 2;
                    }
                    CB_Camera.Instance.m_cameraRotOffset = rotOffset + ad;
                }
            }
        }

        // With an overlay up or the button released, each axis past the bound inset by 1 eases
        // back. With max x 10 and the camera at 12, the target is 9, and each frame covers a 10 ×
        // deltaTime share of the gap.
        if (CGlobalManager.Instance.UIOverlay.HasOverlayItem || !Input.GetMouseButton(0))
        {
            Vector3 pos = CB_Camera.Instance.transform.position;
            Rect camBound = CB_CameraBound.Instance.CameraBound;
           
            if (pos.x > camBound.x + camBound.width / 2 -1)
            {
                pos.x = Mathf.Lerp(pos.x, camBound.x + camBound.width / 2 - 1, 10 * Time.deltaTime);
            }
            if (pos.x < camBound.x - camBound.width / 2 + 1)
            {
                pos.x = Mathf.Lerp(pos.x, camBound.x - camBound.width / 2 + 1, 10 * Time.deltaTime);
            }
            if (pos.z > camBound.y + camBound.height / 2 - 1)
            {
                pos.z = Mathf.Lerp(pos.z, camBound.y + camBound.height / 2 - 1, 10 * Time.deltaTime);
            }
            if (pos.z < camBound.y - camBound.height / 2 + 1)
            {
                pos.z = Mathf.Lerp(pos.z, camBound.y - camBound.height / 2 + 1, 10 * Time.deltaTime);
            }
            // The transform is written only when a step above changed it.
            if (CB_Camera.Instance.transform.position != pos)
            {
                CB_Camera.Instance.transform.position = pos;
            }
        }


        // Follow is applied last and is not gated by the overlay, so it blends from whatever
        // position the steps above produced.
        if(followTrs != null)
		{
            CB_Camera.Instance.transform.position = Vector3.Lerp(CB_Camera.Instance.transform.position, followTrs.position, 10 * Time.deltaTime);
        }
    }

    public void StartViewControl()
	{
        enabled = true;
        followTrs = null;
        // A non-zero value makes the first single-pointer frame re-anchor floorPos.
        touchLength = -1;
	}

    public void StopViewControl()
    {
        enabled = false;
    }

    public void CameraStartFollows(Transform follow)
    {
        this.followTrs = follow;
    }

    public void CameraStopFollows()
    {
        this.followTrs = null;
    }
}
