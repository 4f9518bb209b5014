/*
 * Renders the main camera into one of two temporary render textures that swap roles each frame. A
 * hidden child camera then draws fxLayer on top while the other texture is bound as a global
 * shader texture, and the result is blitted to the screen. OnPreRender reallocates the current
 * target and points both cameras at it. OnPostRender binds the other texture, renders the FX
 * camera, detaches the target and blits, then flipBuffer swaps the roles. Start must run first to
 * create fxCam.
 */
using UnityEngine;

// see https://stackoverflow.com/questions/53217800/unity-temporary-rendertexture-returns-an-all-black-texture
// and https://stackoverflow.com/a/12953372/9198612

[RequireComponent(typeof(Camera))]
public class PingPongObjectPostProcess : MonoBehaviour
{
	public LayerMask fxLayer;

	public string currentMainRTShaderUniformName = "_MainScreenRT";
	
	Camera fxCam;
	Camera _cam;
	/// <summary>
	/// Cached on first access, so OnPreRender can use it whatever the call order.
	/// </summary>
	Camera cam
	{
		get
		{
			if (_cam == null)
			{
				_cam = GetComponent<Camera>();
			}
			
			return _cam;
		}
	}

	RenderTexture rtA;
	RenderTexture rtB;
	
	bool flipBuffer;
	void Start()
	{
		// create a new camera
		GameObject camGO = new GameObject("FX cam");
		
		// keep camera alignment
		camGO.transform.parent = transform;
		camGO.transform.localPosition = Vector3.zero;
		camGO.transform.localRotation = Quaternion.identity;
		camGO.transform.localScale = Vector3.one;
		
		// prepare new camera
		fxCam = camGO.AddComponent<Camera>();
		// Disabled so it renders only through the explicit Render call in OnPostRender.
		fxCam.enabled = false;
	}

	void OnPreRender()
	{
		fxCam.CopyFrom(cam);
		fxCam.cullingMask = fxLayer;
		// With no clearing, the FX layer is drawn over the main camera's image in the same
		// texture.
		fxCam.clearFlags = CameraClearFlags.Nothing;
		
		if (flipBuffer)
		{
			// The texture is released and requested again each frame at the current screen size,
			// so a resize is picked up.
			RenderTexture.ReleaseTemporary(rtB);
			rtB = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
			cam.targetTexture = rtB;
			RenderTexture.active = rtB;
			Debug.Log("onPre - ren to B");
		}
		else
		{
			RenderTexture.ReleaseTemporary(rtA);
			rtA = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
			cam.targetTexture = rtA;
			RenderTexture.active = rtA;
			Debug.Log("onPre - ren to A");
		}
		
		fxCam.targetTexture = cam.targetTexture;
	}

	void OnPostRender()
	{
		if (flipBuffer)
		{
			// The other buffer holds the previous frame's image and is exposed to FX shaders under
			// the configured uniform name.
			Shader.SetGlobalTexture(currentMainRTShaderUniformName, rtA);
			RenderTexture.active = rtB;
			fxCam.Render();
			RenderTexture.active = null;
			// The camera target is cleared before the blit, and the null destination sends rtB to
			// the screen.
			cam.targetTexture = null;
			Graphics.Blit(rtB, null);
			Debug.Log("onPost - use A ren to B");
		}
		else
		{
			Shader.SetGlobalTexture(currentMainRTShaderUniformName, rtB);
			RenderTexture.active = rtA;
			fxCam.Render();
			RenderTexture.active = null;
			cam.targetTexture = null;
			Graphics.Blit(rtA, null);
			Debug.Log("onPost - use B ren to A");
		}
		
		flipBuffer = !flipBuffer;
	}
}
