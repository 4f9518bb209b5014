using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class C4Example_SpawnCharPrefabAndKeepRotate : MonoBehaviour
{
	[Header("Input")]
	public string charCAssetPackageID;
	
	[Header("Setting")]
	public LayerMask targetLayer;
	public Transform spawnParent;
	public Transform cameraFocusPos;
	public Camera renderCamera;
	
	[Header("Camera transform when user drag (edit in game to see effect)")]
	public float cameraRotateAroundDegree = 0f;
	GameObject spawnedGO;
	public float cameraLookDownAngle = 6f;
	public float cameraDistanceToFocusPoint = 1.8f;
	
	[Header("Char prefab self rotation (edit in game to see effect)")]
	public float charPrefabSelfRotationDegreePerSecond = 45;

	void Start()
	{
		StartCoroutine(SpawnTargetCharPrefab());
	}

	/// <summary>
	/// Runs once from Start. spawnedGO stays null through the frame waits, so Update skips rotating
	/// until the spawn is done.
	/// </summary>
	IEnumerator SpawnTargetCharPrefab()
	{
		// # make sure renderer is ready, then spawn char
		yield return null;yield return null;yield return null;
		
		// # get asset from package system
		spawnedGO = CAssetLoader.GetAsset<GameObject>(charCAssetPackageID);
		
		// # make a duplicated instance
		spawnedGO = Instantiate(spawnedGO);
		
		// # parent setup
		spawnedGO.transform.parent = spawnParent;
		
		// # reset position
		spawnedGO.transform.localPosition = Vector3.zero;

		// # because char require show by camera, so the camera must see it
		renderCamera.cullingMask = targetLayer;
		// # then the char must change internal layer
		foreach( Transform eachT in spawnedGO.transform )
		{
			// Turns the mask into a layer index by taking the base-2 log and rounding up. For
			// example, mask 256 gives layer 8. Only direct children are changed, not the root or
			// grandchildren.
			eachT.gameObject.layer = Mathf.CeilToInt(Mathf.Log(targetLayer.value , 2) );
		}
		
		// # AAA quality
		CB_UnitViewRef unitViewRef = spawnedGO.GetComponent<CB_UnitViewRef>();
		unitViewRef.graphicController.ignoreLightProbePercentage = 1;
		unitViewRef.graphicController.shouldReduceCharFaceAreaEdgeOutlineArtifact = true;
		
		// # always use high quality LOD
		unitViewRef.lodController.ShouldForceHighestQualityLOD = true;
		// # and use the ultra quality valve option
		SkinnedMeshRenderer skinnedMeshRenderer = unitViewRef.rendererComponent as SkinnedMeshRenderer;
		skinnedMeshRenderer.quality = SkinQuality.Bone4;
	}

	void Update()
	{
		if (!spawnedGO)
		{
			return;
		}
		
		// # rotale char
		spawnedGO.transform.Rotate(new Vector3(0,Time.deltaTime * charPrefabSelfRotationDegreePerSecond , 0 ));
	}

	/// <summary>
	/// Runs in LateUpdate so the camera is placed after this frame's Update changes.
	/// </summary>
	void LateUpdate()
	{
		// # move camera
		
		Vector3 cameraTargetPosition = cameraFocusPos.position;
		
		// x and z circle the focus by the yaw angle, and y is lookDown/45. 6 gives 0.133, and
		// after normalizing the camera sits about 7.6° above the focus, not exactly 6°.
		Vector3 cameraPosOffset = new Vector3(
			Mathf.Sin(Mathf.Deg2Rad * cameraRotateAroundDegree),
			(cameraLookDownAngle / 45f),
			Mathf.Cos(Mathf.Deg2Rad * cameraRotateAroundDegree)
			);

		cameraTargetPosition += cameraPosOffset.normalized * cameraDistanceToFocusPoint;
		
		renderCamera.transform.position = cameraTargetPosition;
		renderCamera.transform.LookAt(cameraFocusPos, Vector3.up);
	}
}
