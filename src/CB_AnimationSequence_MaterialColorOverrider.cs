/*
 * Applies this object's material, color and lifetime override requests to the effect spawned by
 * the sibling CB_AnimationSequence_Effect. It does this by handing them to a
 * C4EffectMaterialColorOverrideReceiver on the spawned object's root.
 */
using UnityEngine;


[RequireComponent(typeof(CB_AnimationSequence_Effect))]
public class CB_AnimationSequence_MaterialColorOverrider : MonoBehaviour
{
    [SerializeField]
    private C4EffectMaterialColorOverrideReceiver.ParticleSystemOverrideRequest[] allOverrideRequests;
    private CB_AnimationSequence_Effect seqEffect;
   
	private void Reset()
	{
        seqEffect=GetComponent<CB_AnimationSequence_Effect>();
        
    }
	// Use this for initialization
	void OnEnable () {
        // Reset runs only in the editor, so the effect is also looked up here when the field is
        // still empty.
        if (!seqEffect)
        {
            seqEffect = GetComponent<CB_AnimationSequence_Effect>();
        }
        seqEffect.OnRun += SeqEffect_OnRun;
	}

	void OnDisable () {
        seqEffect.OnRun -= SeqEffect_OnRun;
	}

    private void SeqEffect_OnRun(CB_AnimationSequence sequence, GameObject spawnGO)
    {
        var materialOverrideReciever = spawnGO.GetComponent<C4EffectMaterialColorOverrideReceiver>();
        // Spawned objects without a receiver on their root are skipped with a log message.
        if(!materialOverrideReciever)
        {
            Debug.Log("C4EffectMaterialColorOverrideReceiver not found, by : " + seqEffect.name);
            return;
        }
        materialOverrideReciever.OverrideNow(allOverrideRequests);
    }
}
