/*
 * Orbit camera rig. The rig yaws around its starting heading, while a child camera slides along a
 * curve between close and far positions by zoom level and looks at a target. The rig centre can
 * jump to a point or glide to it. In play mode, keys adjust zoom and yaw; both are clamped to [-1,
 * 1] and smoothed before use. Timing uses unscaled time, so the rig still moves when the time
 * scale is zero.
 */
using UnityEngine;
using System.Collections;


public class CB_Camera : CSingleton<CB_Camera> {
	[Header("Camera Setting")]
	public Camera mainCamera;
	public Transform m_cameraTransfrom;
	public Transform m_cameraTarget;
	public Transform m_offsetTransfrom;
	public float m_cameraRotLimit;

	[Range(-1, 1)]
	public float m_cameraZoomLevel = 0.0f;
	[Range(-1, 1)]
	public float m_cameraRotOffset = 0.0f;
	public Vector3 m_cameraPos0;
	public Vector3 m_cameraPosUp;
	public Vector3 m_cameraPosDown;
	private float _cameraZoomLevelBuff;
	private float _cameraRotOffsetBuff;
    public bool shouldUpdate = true;

	public Transform trs;
	private float _rotOriginY;

    private Vector3 _focus_pos0;
    private Vector3 _focus_pos1;
    /// <summary>
    /// A timer past the focus time means no glide runs until FocusCenterPoint resets it.
    /// </summary>
    private float _focus_timer = 9999.0f;
    private float _focus_time = 1.0f;

    // Use this for initialization
    void Start () {
		trs = this.transform;
		m_cameraZoomLevel = 0.3f;
		m_cameraRotOffset = 0.0f;
		_rotOriginY = trs.eulerAngles.y;
	}

	public Vector3 ToFloorPosition(Vector2 screenPos)
	{
		Ray _viewRay = C4CameraWorldToScreenPointDynamicResolutionSolution.ScreenPointToRayUsingRawProjectionMatrix(mainCamera, screenPos);
		// Intersects the screen ray with the floor plane y = 0: an origin at height 10 with
		// direction y of -0.5 gives distance 20.
		float distance = (0- _viewRay.origin.y) / _viewRay.direction.y;
		return _viewRay.GetPoint(distance);
	}

    void Update ()
    {
        if (!shouldUpdate)
        {
            return;
        }

        if (Application.isPlaying)
        {
            if (Input.GetKey(KeyCode.R))
            {
                m_cameraZoomLevel += 2.0f * Time.unscaledDeltaTime;
            }
            if (Input.GetKey(KeyCode.F))
            {
                m_cameraZoomLevel -= 2.0f * Time.unscaledDeltaTime;
            }
            if (Input.GetKey(KeyCode.Q))
            {
                m_cameraRotOffset += 2.0f * Time.unscaledDeltaTime;
            }
            if (Input.GetKey(KeyCode.E))
            {
                m_cameraRotOffset -= 2.0f * Time.unscaledDeltaTime;
            }
        }

		m_cameraZoomLevel = Mathf.Clamp(m_cameraZoomLevel, -1, 1);
		// The smoothed copy follows the target by a 10·unscaledDeltaTime share per frame.
		_cameraZoomLevelBuff = Mathf.Lerp(_cameraZoomLevelBuff, m_cameraZoomLevel, 10.0f * Time.unscaledDeltaTime);
		if(Application.isPlaying == false) _cameraZoomLevelBuff = m_cameraZoomLevel;//force update in edit mode		

		Vector3 rot = trs.eulerAngles;

		m_cameraRotOffset = Mathf.Clamp(m_cameraRotOffset, -1, 1);
		_cameraRotOffsetBuff = Mathf.Lerp(_cameraRotOffsetBuff, m_cameraRotOffset, 10.0f * Time.unscaledDeltaTime);
		// Yaw is the start angle plus offset times limit: a limit of 30 and an offset of 0.5 turn
		// the rig 15 degrees.
		float rotY = _rotOriginY + _cameraRotOffsetBuff * m_cameraRotLimit;
		trs.eulerAngles = new Vector3(rot.x, rotY, rot.z);

		m_cameraTransfrom.localPosition = cameraPosCurve(_cameraZoomLevelBuff);
		m_cameraTransfrom.LookAt(m_cameraTarget);

		if(_focus_timer < _focus_time)
        {
            _focus_timer += Time.unscaledDeltaTime;
            _focus_timer = Mathf.Clamp(_focus_timer, 0.0f, _focus_time);
            // The glide is eased by smLerp over the elapsed fraction of the focus time.
            trs.position = Vector3.Lerp(_focus_pos0, _focus_pos1, CMath.CMathf.smLerp(_focus_timer / _focus_time));
        }
    }

    public void MoveCenterPoint(Vector3 pos)
    {
        trs.position = pos;
    }

    /// <summary>
    /// Starts a glide from the current centre to pos lasting distance/10 seconds, so 25 units take
    /// 2.5 s; Update advances it.
    /// </summary>
    public void FocusCenterPoint(Vector3 pos)
    {
        _focus_pos0 = trs.position;
        _focus_pos1 = pos;
        _focus_timer = 0.0f;
        //the 10.0f will make unit speed looks similar to man's speed
        _focus_time =  Vector3.Distance(_focus_pos0, _focus_pos1) / 10.0f;
    }

    public IEnumerator FocusCenterPointCoroutine(Vector3 loc)
    {
        this.FocusCenterPoint(loc);
        // Exact float equality is reached because Update clamps the timer to _focus_time; a
        // zero-distance focus has time 0 and ends at once.
        while (_focus_timer != _focus_time)
        {
            yield return 0;
        }
    }

	//zero zoom, close close distance 
	Vector3 cameraPosCurve(float zoomLevel)
	{
		// A quadratic through three points for Y and Z: zoom 0 gives m_cameraPos0, zoom 1 gives
		// A+B+C = m_cameraPosUp, and zoom -1 gives A-B+C = m_cameraPosDown; X stays 0.
		Vector3 pos = Vector3.zero;

		//curve Y
		float curveA = (m_cameraPosUp.y + m_cameraPosDown.y) / 2.0f - m_cameraPos0.y;
		float curveB = (m_cameraPosUp.y - m_cameraPosDown.y) / 2.0f;
		float curveC = m_cameraPos0.y;
		pos.y = curveA * zoomLevel * zoomLevel + curveB * zoomLevel + curveC;

		//curve Z
		float curveA2 = (m_cameraPosUp.z + m_cameraPosDown.z) / 2.0f - m_cameraPos0.z;
		float curveB2 = (m_cameraPosUp.z - m_cameraPosDown.z) / 2.0f;
		float curveC2 = m_cameraPos0.z;
		pos.z = curveA2 * zoomLevel * zoomLevel + curveB2 * zoomLevel + curveC2;

		return pos;
	}
}
