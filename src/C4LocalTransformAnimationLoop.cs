/*
 * Moves an object back and forth around its starting local position. It adds three curve offsets,
 * sampled by a phase that repeats every durationPerLoop seconds.
 */
using UnityEngine;

public class C4LocalTransformAnimationLoop : MonoBehaviour {

	Vector3 originalLocalPos;

	public float durationPerLoop = 1;

	public AnimationCurve localPosXOffset = AnimationCurve.Linear(0, 0, 1, 0);
	public AnimationCurve localPosYOffset = AnimationCurve.Linear(0, 0, 1, 0);
	public AnimationCurve localPosZOffset = AnimationCurve.Linear(0, 0, 1, 0);

	void Start () {
		originalLocalPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		// The phase is in [0,1). With durationPerLoop 2 and Time.time 5, 5 % 2 = 1, so t = 0.5.
		var t = Time.time % durationPerLoop / durationPerLoop;

		transform.localPosition = originalLocalPos + 
			new Vector3(localPosXOffset.Evaluate(t), localPosYOffset.Evaluate(t), localPosZOffset.Evaluate(t));

	}
}
