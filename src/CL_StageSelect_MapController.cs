/*
 * Lets the pointer drag a map: a press records pointer and map positions, and each drag moves the
 * map by the pointer's travel since then.
 */
using UnityEngine;

public class CL_StageSelect_MapController : MonoBehaviour {
	
    public RectTransform trs;

    private Vector3 mousePos = new Vector3(0, 0, 0);
    private Vector3 mapPos = new Vector3(0, 0, 0);
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

    void OnMouseDown()
    {
        mousePos = Input.mousePosition;
        mapPos = trs.localPosition;
    }

    void OnMouseDrag()
    {
        Vector3 result = mapPos - mousePos + Input.mousePosition;
        // Each axis is clamped to -500..500.
        result.y = Mathf.Clamp(result.y, -500, 500);
        result.x = Mathf.Clamp(result.x, -500, 500);
        trs.localPosition = result;
    }

    void OnMouseUp()
    {
    }
}
