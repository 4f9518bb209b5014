/*
 * Keeps a shadow plane under shadowXZCenter at world height zero each frame, including in edit
 * mode. It shows or hides the plane's mesh renderer when the character graphics manager raises its
 * circular-shadow event.
 */
using UnityEngine;
using UnityEngine.Events;

using Sirenix.OdinInspector;
using CALDAREX;

[ExecuteInEditMode]
public class C4_CharCircularAlphaPlaneShadow : MonoBehaviour {
    public Transform shadowXZCenter;
    public MeshRenderer meshRenderer;

    // Use this for initialization
	void Start ()
    {
        // The handler is subscribed only if the manager exists when Start runs.
        if (CSingleton<C4_CharGraphicsManager>.Instance)
        {
            CSingleton<C4_CharGraphicsManager>.Instance.onSetCircularAlphaPlaneShadow +=
                Instance_onSetCircularAlphaPlaneShadow;
        }
	}
	
	void Update ()
    {
        Vector3 currentDesiredPosition = shadowXZCenter.position;
        // Flattening Y places the plane on the world y = 0 ground regardless of the character's
        // height.
        currentDesiredPosition.y = 0;
        
        transform.position = currentDesiredPosition;
	}

    void Instance_onSetCircularAlphaPlaneShadow(bool enableCircularPlaneShadow)
    {
        if (!meshRenderer)
        {
            return;
        }

        meshRenderer.enabled = enableCircularPlaneShadow;
    }
}
