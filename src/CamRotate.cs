/*
 * Orbits this object around the target about the world up axis at speed degrees per second,
 * turning to face the target each frame.
 */
using UnityEngine;

public class CamRotate : MonoBehaviour
{

	public Transform target;
	public float speed = 1;
	void Start()
	{

	}

	void Update()
	{
		transform.RotateAround(target.transform.position, Vector3.up, Time.deltaTime * speed);
		transform.LookAt(target);
	}
}
