using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loops the object's position and scale along a curve driven by global time, so every instance
/// with the same Length moves in step.
/// </summary>
public class CUI_InPhaseAnimation : MonoBehaviour {

	/// <summary>
	/// This field leads the animation curve. 
	/// You should downgrade time factor to make it for multiple.
	/// </summary>
	public AnimationCurve Moventment;

	/// <summary>
	/// This field leads the duration of animation.
	/// </summary>
	public float Length;

	/// <summary>
	/// The position of normalized time of animation.
	/// </summary>
	public Vector3 PositionOffset;

	/// <summary>
	/// The scale factor of normalized time of animation.
	/// </summary>
	public Vector3 ScaleOffset;

	private Vector3 pos;
	private Vector3 scale;
	// Use this for initialization
	void Start () {
		// The base pose is captured once; if another script moves the object later, it snaps back
		// to this base.
		pos = transform.localPosition;
		scale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		// Phase in 0..1, e.g. time 3.5 with Length 2 gives 0.75. A Length of zero gives NaN.
		float x = Time.time % Length / Length;

		x = Moventment.Evaluate (x);

		transform.localPosition = pos + Vector3.Lerp (Vector3.zero, PositionOffset, x);
		// ScaleOffset is the target scale itself, not an offset added to the base scale.
		transform.localScale = Vector3.Lerp(scale, ScaleOffset, x);
	}
}
