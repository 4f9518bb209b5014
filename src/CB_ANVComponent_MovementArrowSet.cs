/*
 * Forwards a start/end pair to two arrow components, drawing the arrow 0.1 above its shadow.
 * Meshes are rebuilt only when the pair differs from the last one received.
 */
using UnityEngine;

public class CB_ANVComponent_MovementArrowSet : MonoBehaviour
{
    public CB_ANVComponent_MovementArrow arrow;
	public CB_ANVComponent_MovementArrow shadow;

	/// <summary>
	/// Last endpoints received. SetInner compares new input against these to skip repeated
	/// rebuilds.
	/// </summary>
	public Vector3 _start = new Vector3(99999,99999,9999);
	public Vector3 _end = new Vector3(99999,99999,9999);

	
	public void Update()
	{
	}

    public void Set(Vector3 start, Vector3 end)
    {
		SetInner(start, end);
	}

	public void SetInner(Vector3 start, Vector3 end)
    {
        if (start == _start && end == _end)
        {
            return;
        }
		else
		{
			_start = start;
			_end = end;
			
			Vector3 dir = (end - start).normalized;
			
			// Both meshes begin 0.1 along the direction from start. The stored _start keeps the
			// caller's unshifted value for the comparison.
			start = start + dir * 0.1f;
			
			
			arrow.Set(start + new Vector3(0, 0.1f, 0),end + new Vector3(0, 0.1f, 0));
			shadow.Set(start,end);
			
		}

    }
}
