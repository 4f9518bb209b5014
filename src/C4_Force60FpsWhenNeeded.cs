/*
 * Each LateUpdate measures two speeds per second: how fast the main camera moves in world units,
 * and how fast the cursor moves in screen-normalized units while the left mouse button is held.
 * Either speed passing its threshold, or the shouldForceAlways60FPS flag, sets ShouldForce60Fps on
 * the graphics settings singleton. Only camera movement turns off planar reflection frame
 * skipping. The singletons are fetched in Start, so LateUpdate relies on them existing by then.
 */
using System;
using UnityEngine;
using CALDAREX;
public class C4_Force60FpsWhenNeeded : CSingleton<C4_Force60FpsWhenNeeded>
{

	[System.NonSerialized]
	public bool shouldForceAlways60FPS;

	C4_GraphicsSettingForPlayer graphicsSettingScript;
	C4PlanarReflectionRender planarRendererScript;

	Transform mainCameraTransform;
	
	public float cameraWorldPosDeltaThresholdPerSecond = 0.1f;
	public float normalizeMousePosDeltaThresholdPerSecond = 0.025f;

	Vector3 cameralastPos;
	Vector3 normalizeMouselastPos;
	
	void Start(){
		graphicsSettingScript = CSingleton<C4_GraphicsSettingForPlayer>.Instance;
		planarRendererScript = CSingleton<C4PlanarReflectionRender>.Instance;
		mainCameraTransform = CSingleton<CB_Camera>.Instance.mainCamera.transform;
		
	}
	void LateUpdate()
	{
		bool doesCameraNowMovesFast = false;
		// Distance is divided by frame time to get a speed. For example, moving 0.005 units in a
		// 1/60 s frame gives 0.3 per second, which is above the 0.1 default. On the first frame
		// cameralastPos is still the zero vector, so that frame measures distance from the origin.
		var distPerSecond = Vector3.Distance(mainCameraTransform.position,cameralastPos)/Time.deltaTime;
		if(distPerSecond > cameraWorldPosDeltaThresholdPerSecond){
			doesCameraNowMovesFast = true;
		}else{
			doesCameraNowMovesFast = false;
		}
		cameralastPos = mainCameraTransform.position;



		bool doesCameraNowRotatesFast = false;

		var mousePos = Input.mousePosition;
		// Dividing by screen size makes the threshold independent of resolution. At 1920 pixels
		// wide, the 0.025 default equals 48 pixels per second.
		var normalizeMousePosX = mousePos.x/Screen.width;
		var normalizeMousePosY = mousePos.y/Screen.height;

		
		Vector3 normalizeMousePos = new Vector3(normalizeMousePosX,normalizeMousePosY);

		var distPerSecond2 = Vector3.Distance(normalizeMousePos,normalizeMouselastPos)/Time.deltaTime;
		if(Input.GetMouseButton(0) && distPerSecond2 > normalizeMousePosDeltaThresholdPerSecond){
			doesCameraNowRotatesFast = true;
		}else{
			doesCameraNowRotatesFast = false;
		}
		normalizeMouselastPos = normalizeMousePos;




		if(doesCameraNowMovesFast || doesCameraNowRotatesFast || shouldForceAlways60FPS){
			graphicsSettingScript.ShouldForce60Fps = true;
		}else{
			graphicsSettingScript.ShouldForce60Fps = false;
		}

		// Reflection frames are skipped whenever the camera is not moving fast, even while the
		// mouse is dragging.
		if(doesCameraNowMovesFast){
			planarRendererScript.shouldSkipFrameNow = false;
		}else{
			planarRendererScript.shouldSkipFrameNow = true;
		}
	}
}
