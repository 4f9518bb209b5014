/*
 * Spawns afterimage copies of a unit's view when its sequence runs, one per illusionShadowRequest.
 * Each copy appears after its spawnTimeDelay, has its weapons hidden, and gets a copy of the
 * request material in every material slot. It then animates color, a fade float and uniform scale
 * over its lifeTime before being destroyed. Per-request arrays are built at the start of each run
 * to track spawn and destroy state. The coroutine loops frame by frame until every copy has been
 * both spawned and destroyed, then destroys this GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[RequireComponent (typeof (CB_AnimationSequence))]
public class CB_AnimationSequence_CharIllusionShadowMeshAdditionalRender : MonoBehaviour {
	[SerializeField]
	public illusionShadowRequest[] illusionShadowRequests;
	public CB_AnimationSequence seqEffect;

	GameObject illusionShadowGO;


	/// <summary>
	/// Parallel to illusionShadowRequests and indexed the same way; recreated on each run.
	/// </summary>
	bool[] alreadySpawned;
	bool[] alreadyDestroyed;


	GameObject[] alreadySpawnedIllusionGO;
	Material[][] materialsOfAllSpawnedIllusionGo;

	private void Reset()
	{
		seqEffect = GetComponent<CB_AnimationSequence>();
	}
	private void OnEnable()
	{
		seqEffect.m_runEvent.Add(SeqEffect_OnRun);
	}

	IEnumerator SeqEffect_OnRun(IB_AnimationSequenceDriver actionAniamtion)
	{
		alreadySpawned = new bool[illusionShadowRequests.Length];
		alreadyDestroyed=new bool[illusionShadowRequests.Length];
		alreadySpawnedIllusionGO = new GameObject[illusionShadowRequests.Length];
		materialsOfAllSpawnedIllusionGo =new Material[illusionShadowRequests.Length][];
		var timePassed = 0f;
		// isAllActionFinished returns true while any request is still unspawned or undestroyed, so
		// this condition keeps the loop going until all are done. With zero requests the loop
		// never runs.
		while (isAllActionFinished())
		{
			for (int i = 0; i < illusionShadowRequests.Length; i++)
			{
				var targetReqeset = illusionShadowRequests[i];


				// The comparison is strict: timePassed is 0 on the first frame, so even a request
				// with zero delay spawns on the second frame.
				if (timePassed > targetReqeset.spawnTimeDelay && !alreadySpawned[i])
				{

					var CB_UnitViewInstance = seqEffect.UnitAfter.unitView.reference.gameObject;
					var t = seqEffect.UnitAfter.unitView.reference.gameObject.transform;
					// The copy is unparented and placed at the unit's current world position and
					// rotation.
					var instaniatedIllusion = Instantiate(CB_UnitViewInstance, t.position, t.rotation);
					// Disable uesless animator, effect trigger, event
					var spawnIllusionObjCB_unitView = instaniatedIllusion.GetComponent<CB_UnitViewRef>();
					C4IllusionShadowMeshUtil.DisableAllUselessComponentAndGameObjects(spawnIllusionObjCB_unitView);

					// Optional
					var illusionLeft = spawnIllusionObjCB_unitView.hierarchyHelper.getParts(CB_HierarchyHelper.Part.Weapon_L);
					if (illusionLeft)
						illusionLeft.gameObject.SetActive(false);

					var illusionRight = spawnIllusionObjCB_unitView.hierarchyHelper.getParts(CB_HierarchyHelper.Part.Weapon_R);
					if (illusionRight)
						illusionRight.gameObject.SetActive(false);

					// Renderer.materials returns a copy of the array, so the edited array must be
					// assigned back. Reading it again gives the renderer's materials that are
					// animated below.
					var allmat = spawnIllusionObjCB_unitView.rendererComponent.materials;
					for (int j = 0; j < allmat.Length; j++)
                    {
						var oriTexture = allmat[j].mainTexture;
						// Every slot is assigned its own copy of the request material, so with
						// reuseOriginalMaterialMainTex each submesh keeps its own texture.
						allmat[j] = new Material(targetReqeset.material);
						if (targetReqeset.reuseOriginalMaterialMainTex)
						{
							allmat[j].mainTexture = oriTexture;
						}
					}
						
					spawnIllusionObjCB_unitView.rendererComponent.materials= allmat;
					materialsOfAllSpawnedIllusionGo[i]= spawnIllusionObjCB_unitView.rendererComponent.materials;
					alreadySpawned[i] = true;
					alreadySpawnedIllusionGO[i] = instaniatedIllusion;
				}
				// set mesh illusion
				if (timePassed > targetReqeset.spawnTimeDelay && timePassed < targetReqeset.spawnTimeDelay + targetReqeset.lifeTime && alreadySpawned[i])
				{
					// Normalized age within the lifetime: with delay 1 and lifeTime 0.5, t01 is
					// 0.5 at timePassed 1.25.
					var t01 = (timePassed - targetReqeset.spawnTimeDelay) / targetReqeset.lifeTime;
					for (int j = 0; j < materialsOfAllSpawnedIllusionGo[i].Length; j++)
					{
						var item = materialsOfAllSpawnedIllusionGo[i][j];
						Color finalColor = targetReqeset.colorOverLifeTime.Evaluate(t01);
						// _Color is always set, while the fade float is set only when the shader
						// declares that property.
						item.SetColor("_Color", finalColor);
						if (item.HasProperty(targetReqeset.shaderFadeOutPropertieName))
						{
							item.SetFloat(targetReqeset.shaderFadeOutPropertieName, t01);
						}
						var sizeMultiplier = targetReqeset.sizeOverLifeTime.Evaluate(t01);
						// The root scale is set to the curve value itself, not relative to the
						// cloned scale; the default curve from 1 to 1 keeps size 1.
						alreadySpawnedIllusionGO[i].transform.localScale = new Vector3(sizeMultiplier, sizeMultiplier, sizeMultiplier);
					}
				}
				// destory mesh illusion
				if (timePassed > targetReqeset.spawnTimeDelay + targetReqeset.lifeTime && alreadySpawned[i])
				{
					// Marking the request destroyed is what lets isAllActionFinished return false
					// once every request has passed its end time.
					Destroy(alreadySpawnedIllusionGO[i]);
					alreadyDestroyed[i] = true;
				}
			}

			timePassed += Time.deltaTime;
			yield return null;
		}
		yield return null;
		Destroy(gameObject);
	}
	bool isAllActionFinished()
    {
		foreach (var item in alreadySpawned)
		{
			if (!item)
				return true;
		}
		foreach (var item in alreadyDestroyed)
		{
			if (!item)
				return true;
		}
		return false;
	}
	private void OnDisable()
	{
		seqEffect.m_runEvent.Remove(SeqEffect_OnRun);
		// Copies still alive are destroyed when this component is disabled. The null check covers
		// a disable before any run, and the per-item test skips empty or already destroyed slots.
		if (alreadySpawnedIllusionGO != null)
		{
			foreach (var item in alreadySpawnedIllusionGO)
			{
				if (item)
				{
					Destroy(item);
				}
			}
		}
	}

	[System.Serializable]
	public class illusionShadowRequest
	{
		[Range(0, 10)]
		public float spawnTimeDelay;
		public Material material;
		[Tooltip("Set _Color property of material over life time")]
		public Gradient colorOverLifeTime;
		[Range(0, 10)]
		public float lifeTime = 0.5f;
		[Tooltip("Reuse char texture")]
		public bool reuseOriginalMaterialMainTex = true;
		public string shaderFadeOutPropertieName="_FadeOut";

		public AnimationCurve sizeOverLifeTime = AnimationCurve.Linear(0, 1, 1, 1);
	}
}
