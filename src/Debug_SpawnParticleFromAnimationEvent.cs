/*
 * Animation event receiver that clones the event's GameObject parameter at this object's position
 * and rotation.
 */
using UnityEngine;

public class Debug_SpawnParticleFromAnimationEvent : MonoBehaviour
{
	public void SpawnParticle(AnimationEvent ae)
	{
		GameObject objToSpawn = ae.objectReferenceParameter as GameObject;
		Instantiate(objToSpawn, transform.position, transform.rotation);
	}
}
