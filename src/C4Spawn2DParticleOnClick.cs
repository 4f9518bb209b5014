/*
 * Shows particle effects at the mouse on this camera. Each left click spawns an active copy of a
 * hidden prefab at the cursor. While the button is held, a persistent emitter follows the cursor
 * with emission on, and emission turns off on release. Both are parented to the camera and pushed
 * one unit further along its local z.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class C4Spawn2DParticleOnClick : MonoBehaviour
{
	public GameObject onScreenParticlePrefab;
	public ParticleSystem onHoldParticle;
	
	Camera cam;
	void Start()
	{
		// The template stays hidden; each clone is activated on its own.
		onScreenParticlePrefab.SetActive(false);
		cam = GetComponent<Camera>();
		onHoldParticle.transform.parent = cam.transform;
	}

	void Update()
	{
		// The mouse position has z 0, so the world point lies at the camera's depth; hence the +1
		// local z offsets below.
		Vector3 characterPos = cam.ScreenToWorldPoint(Input.mousePosition);
		
		if (Input.GetMouseButtonDown(0))
		{
			GameObject clone = Instantiate(onScreenParticlePrefab, characterPos, Quaternion.identity, cam.transform);
			// make it away from camera a bit
			Vector3 newClonePosition = clone.transform.localPosition;
			newClonePosition.z += 1f;
			clone.transform.localPosition = newClonePosition;
			
			clone.SetActive(true);
		}

		var particleEmission = onHoldParticle.emission;
		
		if (Input.GetMouseButton(0))
		{
			onHoldParticle.transform.position = characterPos;
			// make it away from camera a bit
			Vector3 emitterPos = onHoldParticle.transform.localPosition;
			emitterPos.z += 1f;
			onHoldParticle.transform.localPosition = emitterPos;
		
			particleEmission.enabled = true;
		}
		else
		{
			particleEmission.enabled = false;
		}
	}
}
