/*
 * Keeps the spring manager's enabled state in step with the character graphics spring-bone setting
 * whenever that setting's change event fires.
 */
using UnityEngine;
using CALDAREX;

public class C4_SpringManagerAutoOnOff : MonoBehaviour
{

    void OnValidate()
    {
        // Fills the reference from the same GameObject while in the editor if it is left empty.
        if (!springManager)
            springManager = GetComponent<IxriTro.SpringManager>();
    }
    void Start()
    {
        // Subscribes only if the graphics manager exists at Start, and unsubscribes on destroy.
        if (CSingleton<C4_CharGraphicsManager>.Instance)
            CSingleton<C4_CharGraphicsManager>.Instance.OnEnableSpringBoneChanges += SetCorrectValue;
    }

    void OnDestroy()
    {
        if (CSingleton<C4_CharGraphicsManager>.Instance)
            CSingleton<C4_CharGraphicsManager>.Instance.OnEnableSpringBoneChanges -= SetCorrectValue;
    }

    /// <summary>
    /// Reads the current setting from the manager when the event fires.
    /// </summary>
    void SetCorrectValue() => springManager.enabled = CSingleton<C4_CharGraphicsManager>.Instance.EnableSpringBones;

    public IxriTro.SpringManager springManager;
}
