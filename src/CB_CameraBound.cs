/*
 * Holds the camera's allowed area as a Rect on the XZ plane and draws it as a red gizmo box.
 */
using UnityEngine;

public class CB_CameraBound : CSingleton<CB_CameraBound>
{
	public Rect CameraBound;

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(new Vector3(CameraBound.x, 0, CameraBound.y), new Vector3(CameraBound.width, 3, CameraBound.height));
	}
}
