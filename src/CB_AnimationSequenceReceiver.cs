/*
 * Stores the last sequence handed in and forwards it to any OnAnimSeqReady subscribers;
 * CB_AnimationSequence_SendSequenceToSpawnedGO calls it on spawned effects.
 */
using UnityEngine;

public class CB_AnimationSequenceReceiver : MonoBehaviour
{
    public delegate void RunAction(CB_AnimationSequence sequence);

    public event RunAction OnAnimSeqReady;

    CB_AnimationSequence sequenceCache;
    public void ReceiverSequence(CB_AnimationSequence sequence) 
    {
        sequenceCache = sequence;
        if (OnAnimSeqReady != null)
            OnAnimSeqReady(sequence);
    }
}
