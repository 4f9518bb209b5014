/*
 * Passes the running sequence on to the object spawned by the sibling CB_AnimationSequence_Effect,
 * through a CB_AnimationSequenceReceiver that must sit on that object's root.
 */
using UnityEngine;

[RequireComponent (typeof (CB_AnimationSequence_Effect))]
public class CB_AnimationSequence_SendSequenceToSpawnedGO : MonoBehaviour
{
    CB_AnimationSequence_Effect animSeqEffect;
	void Reset ()
    {
        animSeqEffect = GetComponent<CB_AnimationSequence_Effect>();
    }
	// Use this for initialization
	void OnEnable () {
        if(!animSeqEffect)
        {
            // Reset is reused for the lookup when the reference was not set in the editor.
            Reset();
        }
        animSeqEffect.OnRun += AnimSeqEffect_OnRun;
	}

    void OnDisable ()
    {
        animSeqEffect.OnRun -= AnimSeqEffect_OnRun;
    }

    private void AnimSeqEffect_OnRun(CB_AnimationSequence sequence, GameObject spawnGO)
    {
        // Only the root object is searched, so a receiver placed on a child logs an error instead.
        var cb_forwardSequence= spawnGO.GetComponent<CB_AnimationSequenceReceiver>();
        if (cb_forwardSequence)
        {
            cb_forwardSequence.ReceiverSequence(sequence);
        }
        else
        {
            Debug.LogError("SpawnGO don't have CB_AnimationSequenceReceiver @ root", gameObject);
        }

    }
}
