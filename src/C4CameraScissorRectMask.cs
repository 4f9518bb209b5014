/*
 * Limits a camera to a sub-rectangle of the screen by narrowing its viewport rect and rebuilding
 * its projection matrix, on every pre-render while autoRunOnPreRender is set. SetScissorRect
 * starts from a reset full-screen projection and applies the user translate and scale in
 * projection space. It then optionally applies two more matrices, one scaling by the inverse rect
 * size and one shifting by the rect origin. With doScissorTest off, the camera returns to a full
 * viewport and its default projection.
 */
using UnityEngine;
using UnityEngine.Rendering;

// scissor test? 
// https://www.khronos.org/registry/OpenGL-Refpages/es3.0/html/glScissor.xhtml
[RequireComponent(typeof(Camera))]
public class C4CameraScissorRectMask : MonoBehaviour
{
	/// <summary>
	/// Fetched lazily from this GameObject in Update.
	/// </summary>
	private Camera cam;
	
	public bool autoRunOnPreRender = true;
	public bool doScissorTest = true;
	/// <summary>
	/// Viewport-normalised rect in 0..1; the default is the centred half-size box.
	/// </summary>
	public Rect scissorRect = new Rect(0.25f,0.25f,0.5f,0.5f);
	
	[Space(10)]
	[Header("options")]
	[Tooltip("size render area from original full box to defined box, keep every content, just smaller box")]
	public bool ResizeRenderAreaToScissorRect = true;

	[Tooltip("")]
	public bool ReturnDefaultSize_butNowBottomLeftIsAtScissorRectBottomLeftInsteadOfScreenBottomLeft = true;
	public bool OffsetCameraRenderAreaToMakeScissorTestFinish = true;
	
	[Tooltip("additional transform")]
	public Vector2 TranslateRenderResultPosInProjectionSpace = Vector2.zero;
	public Vector2 ScaleRenderResultInProjectionSpace = Vector2.one;

	void OnPreRender()
    {
	    if(!autoRunOnPreRender)
		    return;

	    if (doScissorTest)
	    {
		    UpdateScissorRect();
	    }
	    else
	    {
		    cam.rect = new Rect(0,0,1,1);
		    cam.ResetProjectionMatrix();
	    }
    }
	
	void Update()
	{
		if (!cam)
		{
			cam = GetComponent<Camera>();
		}
	}
	
	public void UpdateScissorRect()
	{
		SetScissorRect(cam, scissorRect, ResizeRenderAreaToScissorRect, ReturnDefaultSize_butNowBottomLeftIsAtScissorRectBottomLeftInsteadOfScreenBottomLeft , OffsetCameraRenderAreaToMakeScissorTestFinish );
    }
	
	public void SetScissorRect(Camera cam, Rect r, bool remapRenderAreaToScissorRect , bool mulM2 = true, bool mulM3 = true)
	{
		float epsilon = 0.001f;
		// These clamps keep the origin in [0, 1-epsilon] and the size in [epsilon, 1], so the
		// later 1/r.width and 1/r.height never divide by zero.
		r.x = Mathf.Clamp(r.x, 0f, 1f - epsilon);
		r.y = Mathf.Clamp(r.y, 0f, 1f - epsilon);
		r.width = Mathf.Clamp(r.width, epsilon, 1f);
		r.height = Mathf.Clamp(r.height, epsilon, 1f);
		if (r.x < 0f)
		{
			r.width += r.x;
			r.x = 0f;
		}
		if (r.y < 0f)
		{
			r.height += r.y;
			r.y = 0f;
		}
		// Trims the size so the rect cannot pass the right or top edge, e.g. x=0.8 with width 0.5
		// becomes width 0.2.
		r.width = Mathf.Min(1f - r.x, r.width);
		r.height = Mathf.Min(1f - r.y, r.height);

		// Resetting first makes each call rebuild from the default projection instead of
		// compounding the previous frame's matrix.
		cam.rect = new Rect(0, 0, 1, 1);
		cam.ResetProjectionMatrix();
		
		Matrix4x4 m1 = cam.projectionMatrix;

		Matrix4x4 m2 = Matrix4x4.TRS(
			new Vector3(TranslateRenderResultPosInProjectionSpace.x, TranslateRenderResultPosInProjectionSpace.y, 0f), 
			Quaternion.identity, 
			new Vector3(ScaleRenderResultInProjectionSpace.x, ScaleRenderResultInProjectionSpace.y, 1f)
		);

		// m2 is applied after the projection, so its translate and scale act on clip-space output.
		m1 = m2 * m1;

		
		
		if (remapRenderAreaToScissorRect)
		{
			cam.rect = r;
		}

		// For width 0.5 this doubles clip x and adds w, so NDC x' = 2x+1: -1 stays at -1 and 0
		// moves to the right edge.
		Matrix4x4 aEqual1 = Matrix4x4.TRS(
			new Vector3(1f / r.width - 1f, 1f / r.height - 1f, 0f), 
			Quaternion.identity, 
			new Vector3(1f / r.width, 1f / r.height, 1f)
		);
		// With the default rect (0.25, 0.25, 0.5, 0.5) this shifts NDC by -1, so combined with
		// aEqual1 x'' = 2x, and the centre region [-0.5, 0.5] fills [-1, 1].
		Matrix4x4 bEqual1 = Matrix4x4.TRS(
			new Vector3(-r.x * 2f / r.width, -r.y * 2f / r.height, 0f), 
			Quaternion.identity,
			Vector3.one
		);
		
		Matrix4x4 m4 = m1;
		if (mulM2)
		{
			// aEqual1 is applied before bEqual1; the shift values assume that order.
			m4 = aEqual1 * m4;
		}
		if (mulM3)
		{
			m4 = bEqual1 * m4;
		}

		cam.projectionMatrix = m4;
	}
}
