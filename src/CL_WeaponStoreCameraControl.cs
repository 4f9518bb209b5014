/*
 * Side-scrolling camera for the store scene. While the camera is not being dragged, it eases
 * toward the Pages transform for CurrentPage. While dragged, it follows the mouse along X between
 * two bound transforms. On release, CurrentPage snaps to the nearest of the first three pages, and
 * the easing takes over again.
 */
using UnityEngine;

public class CL_WeaponStoreCameraControl : CSingleton<CL_WeaponStoreCameraControl>
{
    public enum EPageName
    {
        Entrance,
        Studio,
        Boss,
        Team,
        Map,
        Forge,
        ForgeList,
        Lottery,
    }
    public CB_Camera Camera;

    public Transform[] CameraBound;
    public Transform[] Pages;

    /// <summary>
    /// Scales the raw mouse delta before it is projected into the world, so values above 1 move the
    /// camera faster than the cursor.
    /// </summary>
    public float cameraMovementMultipler;
    public EPageName CurrentPage;
    public bool InControl;

    Vector3 screenPos, mousePos, cameraPos;
    protected override void OnEnable()
    {
        base.OnEnable();

        if (Camera == null)
            Camera = CSingleton<CB_Camera>.Instance;
    }

    void Start()
    {
    }
    void Update()
    {
        if (InControl == false)
        {
            Transform targetTrs = Pages[(int)CurrentPage];
            // Lerping by 3 * deltaTime moves about 5% of the remaining distance per frame at 60
            // fps. Movement stops once the camera is within 0.001 units.
            if ((Camera.transform.position - targetTrs.position).magnitude > 0.001f)
                Camera.transform.position = Vector3.Lerp(Camera.transform.position, targetTrs.position, 3 * Time.deltaTime);
            if (Camera.transform.rotation != targetTrs.rotation)
                Camera.transform.rotation = Quaternion.Lerp(Camera.transform.rotation, targetTrs.rotation, 3 * Time.deltaTime);
        }
    }

    void OnMouseDown()
    {
        InControl = true;
        cameraPos = Camera.transform.position;
        screenPos = Input.mousePosition;
        Vector3 input = screenPos;
        Ray ray = Camera.mainCamera.ScreenPointToRay(input);
        // The ray length at which it meets the z = 0 plane, so mousePos is the world point under
        // the cursor on that plane.
        float distance = -ray.origin.z / ray.direction.z;
        mousePos = ray.GetPoint(distance);
    }

    void OnMouseDrag()
    {
        InControl = true;
        Vector3 input = screenPos + (Input.mousePosition - screenPos) * cameraMovementMultipler;
        Ray ray = Camera.mainCamera.ScreenPointToRay(input);
        float distance = -ray.origin.z / ray.direction.z;
        Vector3 translatedMousePos = ray.GetPoint(distance);
        Vector3 drag = translatedMousePos - mousePos;
        // Only horizontal drag moves the camera.
        drag.y = 0;
        drag.z = 0;
        Camera.transform.position -= drag;
        // CameraBound[0] is the maximum X and CameraBound[1] the minimum X. Past a bound, the
        // whole position, including Y and Z, is replaced by that bound's localPosition.
        if (Camera.transform.position.x > CameraBound[0].transform.localPosition.x)
            Camera.transform.position = CameraBound[0].transform.localPosition;
        if (Camera.transform.position.x < CameraBound[1].transform.localPosition.x)
            Camera.transform.position = CameraBound[1].transform.localPosition;
    }
    void OnMouseUp()
    {
        InControl = false;
        float candidateMag = float.MaxValue;
        // Only indices 0 to 2 (Entrance, Studio, Boss) are candidates, so Pages needs at least
        // three entries.
        for (int i = 0; i < 3; i++)
        {
            float tempMag = (Pages[i].position - Camera.transform.position).magnitude;
            if(tempMag < candidateMag)
            {
                candidateMag = tempMag;
                CurrentPage = (EPageName)i;
            }
        }
    }
}
