/*
 * Fits a scene laid out for 16:9 to the current screen every frame. It stores the camera size, the
 * top and bottom group positions and the background scale at Start, then offsets them by one value
 * derived from the aspect ratio.
 */
using UnityEngine;

public class C4WeaponLottery_AspectControl : MonoBehaviour
{
    public Camera cam;
    public Transform topGroup;
    public Transform bottomGroup;
    public Transform background;

    public float camSizeMul = 1f;
    public float topBottomMul = 1f;
    public float backgroundSizeMul = 1f;

    private float originalOrthographicSizeCamSize;
    private Vector3 topGroupOriginalPos, bottomGroupOriginalPos;
    private Vector3 backgroundOriginalScale;

    // Use this for initialization
    void Start()
    {
        originalOrthographicSizeCamSize = cam.orthographicSize;
        topGroupOriginalPos = topGroup.transform.localPosition;
        bottomGroupOriginalPos = bottomGroup.transform.localPosition;
        backgroundOriginalScale = background.transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        // The value is ((16/9) / (width/height) − 1) × 4. At 16:9 it is 0; at 4:3 it is
        // (1.778/1.333 − 1) × 4 ≈ 1.33; on a 2:1 screen it is about −0.44.
        float screenAspectRatio = (16f / 9f) / ((float)Screen.width / (float)Screen.height);
        --screenAspectRatio;
        screenAspectRatio *= 4f;

        //Camera
        cam.orthographicSize = originalOrthographicSizeCamSize + screenAspectRatio * camSizeMul;

        //Top/Bottom Group
        topGroup.localPosition = topGroupOriginalPos + new Vector3(0, screenAspectRatio * topBottomMul, 0);
        // The groups move apart by the same amount that the camera size grows.
        bottomGroup.localPosition = bottomGroupOriginalPos - new Vector3(0, screenAspectRatio * topBottomMul, 0);

        //Background
        background.localScale = backgroundOriginalScale + new Vector3((screenAspectRatio + 1f) * backgroundSizeMul, (screenAspectRatio + 1f) * backgroundSizeMul, (screenAspectRatio + 1f) * backgroundSizeMul);
    }
}
