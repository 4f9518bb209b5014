/*
 * Puts a unit's character prefab under spawnParent, keeps it spinning, and orbits a dedicated
 * camera around a focus point. Dragging the mouse adds extra rotation. SetUp, a coroutine,
 * destroys the previous model, then instantiates the new model and its weapon. It moves them onto
 * the target layer and sets rendering and animation flags. Update rotates spawnParent from the
 * unscaled fixed time plus extraRot. LateUpdate places the camera and turns the model's head
 * toward it. OnEnable and OnDisable switch MSAA flags on the MSAA manager singleton and clear the
 * cached head bone.
 */
using UnityEngine;
using System.Collections;

public class CL_UnitDetail_3DController : MonoBehaviour
{
	public GameObject WorldZeroObject;

	
	[Header("Setting")]
    public LayerMask targetLayer;
	public Transform spawnParent;
	public Transform cameraFocusPos;
	public Camera renderCamera;
	
	[Header("Camera transform when user drag (edit in game to see effect)")]
	public float cameraRotateAroundDegree = 0;
    public float cameraLookDownAngle = 6;
	public float cameraDistanceToFocusPoint = 1.8f;
	
	[Header("Char prefab self rotation (edit in game to see effect)")]
	public float charPrefabSelfRotationDegreePerSecond = 45;
	
	/// <summary>
	/// The current model. SetUp destroys it before spawning the next one, so at most one model
	/// exists.
	/// </summary>
	GameObject spawnedGO;
	/// <summary>
	/// A degree offset added to the time-driven spin. SetUp sets it, and OnMouseDrag changes it.
	/// </summary>
	float extraRot;
	
	float originalExtraRot;
	/// <summary>
	/// Snapshots taken on mouse down so each drag is measured from where the press began.
	/// </summary>
	Vector3 originalMousePos;
	
	public IEnumerator SetUp(CB_UnitData unitdata)
    {
		if (spawnedGO != null)
			Destroy(spawnedGO);

		WorldZeroObject.transform.position = Vector3.zero;
		
        spawnedGO = CAssetLoader.GetAsset<GameObject>(unitdata.m_prefabId);
		spawnedGO = GameObject.Instantiate(spawnedGO);
		spawnedGO.transform.parent = this.spawnParent;
		spawnedGO.transform.Reset();
		
		spawnParent.transform.position = Vector3.zero;

		renderCamera.cullingMask = targetLayer;
		// Turns the mask into a layer index with log2 rounded up. A mask holding only layer 8
		// (value 256) gives 8, so targetLayer should hold a single layer. Only direct children are
		// moved to that layer, not deeper descendants.
		spawnedGO.layer = Mathf.CeilToInt(Mathf.Log(targetLayer.value) / Mathf.Log(2));
		foreach (Transform t in spawnedGO.transform)
		{
			t.gameObject.layer = Mathf.CeilToInt(Mathf.Log(targetLayer.value) / Mathf.Log(2));
		}
			

		// The prefab root must carry CB_UnitViewRef, because its controllers are used without a
		// null check.
		CB_UnitViewRef unitViewRef = spawnedGO.GetComponent<CB_UnitViewRef>();
		unitViewRef.graphicController.ignoreLightProbePercentage = 1;
		unitViewRef.graphicController.shouldReduceCharFaceAreaEdgeOutlineArtifact = true;

		unitViewRef.lodController.ShouldForceHighestQualityLOD = true;
		unitViewRef.graphicController.ignoreVertexLightPercentage = 1;
		if (unitViewRef.rendererComponent is SkinnedMeshRenderer)
		{
			((SkinnedMeshRenderer)unitViewRef.rendererComponent).quality = SkinQuality.Bone4;
		}
		// Unscaled time keeps the preview animating even when Time.timeScale is 0.
		if(unitViewRef.animationHelper != null && unitViewRef.animationHelper.animator != null)
			unitViewRef.animationHelper.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		
			// Later checks overwrite earlier ones, so "Weapon" wins over "WeaponL", which wins
			// over "WeaponR". The parent bone below is chosen in the same order, and "Weapon"
			// attaches to Mesh_Root.
			GameObject weapon = null;
			if(unitdata.m_param.ContainsKey("WeaponR")){
				weapon = unitdata.m_param.GetAsset<GameObject>("WeaponR");
			}
			if(unitdata.m_param.ContainsKey("WeaponL")){
				weapon = unitdata.m_param.GetAsset<GameObject>("WeaponL");
			}
			if(unitdata.m_param.ContainsKey("Weapon")){
				weapon = unitdata.m_param.GetAsset<GameObject>("Weapon");
			}
			if (weapon != null)
			{
				weapon = GameObject.Instantiate(weapon);
				Transform weaponParent = null;
				if (unitdata.m_param.ContainsKey("WeaponR"))
				{

					weaponParent = unitViewRef.hierarchyHelper.getParts(CB_HierarchyHelper.Part.Weapon_R);
				}
				if (unitdata.m_param.ContainsKey("WeaponL"))
				{
					weaponParent = unitViewRef.hierarchyHelper.getParts(CB_HierarchyHelper.Part.Weapon_L);
				}
				if (unitdata.m_param.ContainsKey("Weapon"))
				{
					weaponParent = unitViewRef.hierarchyHelper.getParts(CB_HierarchyHelper.Part.Mesh_Root);
				}

				weapon.transform.parent = weaponParent;
				weapon.transform.Reset();
				CB_WeaponAttachment c = weapon.GetComponent<CB_WeaponAttachment>();
				if (c != null)
				{
					// Moves the attachment's moveToRoot object up to the bone the weapon hangs
					// from.
					c.moveToRoot.transform.parent = weapon.transform.parent;
				}

				// Only the weapon's direct children change layer. The weapon root keeps the layer
				// of its prefab.
				foreach (Transform t in weapon.transform)
				{
					t.gameObject.layer = Mathf.CeilToInt(Mathf.Log(targetLayer.value) / Mathf.Log(2));
				}
				C4_WeaponGraphicsController weaponRenderer = weapon.GetComponent<C4_WeaponGraphicsController>();
                if (weaponRenderer)
                {
                    weaponRenderer.ignoreLightProbePercentage = 1;
                }
                else
                {
                    Debug.LogError("" + weapon + " don't have C4_WeaponGraphicsController at root, make sure this weapon is a CORRECT imported one, but not legacy weapon prefabs");
                }
			}
		

		
        // extraRot cancels the time term, so the spin restarts from 0 degrees. At t=10 and 45
        // degrees per second, extraRot is -450 and the Y angle is 0, and two seconds later Update
        // gives 90.
        extraRot = -Time.fixedUnscaledTime* charPrefabSelfRotationDegreePerSecond;
        spawnParent.transform.localEulerAngles = new Vector3(0, Time.fixedUnscaledTime * charPrefabSelfRotationDegreePerSecond+extraRot, 0);
        


		// Hides the model for the rest of this frame and shows it again after the frame ends.
		spawnedGO.gameObject.SetActive(false);
		yield return new WaitForEndOfFrame();
		spawnedGO.gameObject.SetActive(true);

		yield return 0;
	}

    private void Update()
	{
        // The Unity object comparison is true for both null and destroyed models, so nothing
        // rotates before the first SetUp.
        if (spawnedGO == false)
            return;
		spawnParent.transform.localEulerAngles = new Vector3(0, Time.fixedUnscaledTime * charPrefabSelfRotationDegreePerSecond + extraRot, 0);
	}

    void OnMouseDown()
    {
        this.originalExtraRot = this.extraRot;
        this.originalMousePos = Input.mousePosition;
    }

    void OnMouseDrag()
    {
        // One pixel of horizontal mouse travel equals one degree of rotation, in the opposite
        // direction.
        this.extraRot = this.originalExtraRot - ((Input.mousePosition - this.originalMousePos).x);

        
    }
    Transform head;
    Vector3 headToCamVector;
    Vector3 headOriginalLookVector;
    Vector3 headPos;
    /// <summary>
    /// Finds the head bone once per enable through the CB_HierarchyHelper on the model root.
    /// Blending starts only when the head's up axis is within 60 degrees of the camera direction
    /// (dot &gt; 0.5). The weight is (r - 0.5) * 1.75, so r = 0.75 gives 0.44 and r = 1 gives
    /// 0.875. The Rotate call applies a fixed offset to the LookAt result.
    /// </summary>
    void UpdateHeadRotationToLookAtCamera()
    {

        if(spawnedGO == false)
        {
            return;
        }
        if (head == null)
        {
            head = spawnedGO.GetComponent<CB_HierarchyHelper>().getParts(CB_HierarchyHelper.Part.Head);
        }
        if (head == null)
            return;

        headToCamVector = Vector3.Normalize(renderCamera.transform.position - head.transform.position);
        headPos = head.position;
        headOriginalLookVector = Vector3.Normalize(head.up);

        var r = Vector3.Dot(headToCamVector, headOriginalLookVector);
        if ( r> 0.5f)
        {
            var originalLookDir = head.rotation;
            head.transform.LookAt(renderCamera.transform, renderCamera.transform.up);
            head.Rotate(new Vector3(0, -90, -90));
            var newLookDir = head.rotation;
            head.transform.rotation = Quaternion.Lerp(originalLookDir, newLookDir, (r-0.5f) * 1.75f);
        }

    }

	/// <summary>
	/// Draws the head vectors stored by the last UpdateHeadRotationToLookAtCamera call.
	/// </summary>
	void OnDrawGizmos()
	{
        Gizmos.DrawLine(headPos, headPos + headOriginalLookVector);
        Gizmos.DrawLine(headPos, headPos + headToCamVector);
    }

    /// <summary>
    /// The camera offset direction is (sin θ, lookDown/45, cos θ), normalised and scaled by the
    /// distance. With θ = 0, lookDown = 6 and distance 1.8, the offset is about (0, 0.24, 1.78).
    /// The head is aimed after the camera moves, so it uses this frame's camera position, and
    /// LateUpdate runs after animation, so the head turn overrides the animated pose.
    /// </summary>
    private void LateUpdate()
	{
        
		Vector3 originalFocusPos = cameraFocusPos.position;
		Vector3 cameraCamPos = new Vector3(Mathf.Sin(Mathf.Deg2Rad * cameraRotateAroundDegree), this.cameraLookDownAngle / 45f, Mathf.Cos(Mathf.Deg2Rad * cameraRotateAroundDegree));
        originalFocusPos += cameraCamPos.normalized * this.cameraDistanceToFocusPoint;

		renderCamera.transform.position = originalFocusPos;
		renderCamera.transform.LookAt(cameraFocusPos, Vector3.up);
		UpdateHeadRotationToLookAtCamera();

	}

	/// <summary>
	/// Forces MSAA on every graphics API except Metal, where it only logs.
	/// </summary>
	void OnEnable()
    {
        C4_MSAA_Manager msaaManager = C4_MSAA_Manager.Instance;
        if (msaaManager)
        {
            if(SystemInfo.graphicsDeviceType != UnityEngine.Rendering.GraphicsDeviceType.Metal)
            {
                msaaManager.ShouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess = true;
                msaaManager.ShouldForceAtLeast4XMSAA = true;
            }
            else
            {
                UnityEngine.Debug.Log("Not allow  msaaManager.ShouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess = true...because it crash/error in metal");
            }
        }

        // Clearing the cached head makes the next lookup find the head of whichever model is
        // present.
        head = null;
    }

    void OnDisable()
    {
        C4_MSAA_Manager msaaManager = C4_MSAA_Manager.Instance;
        if (msaaManager)
        {
            // Cleared on disable regardless of graphics API, including Metal, where they were
            // never set.
            msaaManager.ShouldForceDefaultFrameBufferUseMsaaAlsoEvenUsingPostProcess = false;
            msaaManager.ShouldForceAtLeast4XMSAA = false;
        }
        head = null;

    }
}
