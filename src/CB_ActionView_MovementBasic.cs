/*
 * Moves the object in a straight line. Movement records both ends, faces the target and raises a
 * flag; Update advances the lerp at 3 per second, about a third of a second in all. The coroutine
 * then waits on the flag and removes this component.
 */
using System.Collections;
using UnityEngine;

public class CB_ActionView_MovementBasic : CB_ActionView_Movement
{
	private bool inAction;

	private float timer;

	private Vector3 pos0;

	private Vector3 pos1;

	private void Update()
	{
		if (inAction)
		{
			timer += 3f * Time.deltaTime;
			timer = Mathf.Clamp(timer, 0f, 1f);
			base.transform.position = Vector3.Lerp(pos0, pos1, timer);
			if (timer >= 1f)
			{
				inAction = false;
			}
		}
	}

	public override IEnumerator Movement(Vector3 from, Vector3 to)
	{
		// A zero distance returns at once and leaves the component in place.
		if (Vector3.Distance(from, to) == 0f)
		{
			yield break;
		}
		timer = 0f;
		pos0 = from;
		pos1 = to;
		base.transform.LookAt(to);
		inAction = true;
		while (inAction)
		{
			yield return 0;
		}
		Object.Destroy(this);
	}
}
