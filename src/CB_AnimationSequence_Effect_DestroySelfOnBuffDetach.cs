/*
 * Keeps an effect alive for the duration of a buff. It expects two CB_AnimationSequence components
 * on the object: one for ON_BUFF_ATTACH, which shows the effect through the base class, and one
 * for ON_BUFF_DETACH, which destroys this GameObject. Validation sorts the two into m_seqence and
 * OnBuffDetachSeq by their time phase. The base class's timed self-destroy is replaced with one
 * that only waits a frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CB_AnimationSequence_Effect_DestroySelfOnBuffDetach : CB_AnimationSequence_Effect
{
    public CB_AnimationSequence OnBuffDetachSeq;

    protected override void OnValidate()
    {
        base.OnValidate();

        var allTargetCount = GetComponents<CB_AnimationSequence>();
        // Exactly two sequences are required. Any other count, or two with the wrong phases, logs
        // an error and leaves the references as the base validation set them.
        if (allTargetCount.Length != 2)
        {
            Debug.LogError("don't have 2 CB_AnimationSequence as expected - " + gameObject.name,gameObject);
            return;
        }
        if(!checkIfTwoTargetSeqHasCorrectTimePhase(allTargetCount))
        {
            Debug.LogError("don't have 2 correct time phase CB_AnimationSequence as expected - " + gameObject.name, gameObject);
            return;

        }
        //assign onAttach/onDetach CB_AnimationSequence
        if (allTargetCount[0].GetTimePhase() == "ON_BUFF_ATTACH")
        {
            m_seqence = allTargetCount[0];
            OnBuffDetachSeq = allTargetCount[1];

        }
        else
        {
            m_seqence = allTargetCount[1];
            OnBuffDetachSeq = allTargetCount[0];
        }
    }
    protected override void OnEnable()
    {
        base.OnEnable();

        if (OnBuffDetachSeq)
        {
            OnBuffDetachSeq.m_runEvent.Add(OnBuffDetachSeq_m_runEvent);
        }
        else
        {
            // Without a detach sequence nothing destroys this object, since the DestroySelfMethod
            // override below does not.
            Debug.LogWarning("No OnBuffDetachSeq event, will not destroy self forever. - " + gameObject.name);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (OnBuffDetachSeq)
        {
            OnBuffDetachSeq.m_runEvent.Remove(OnBuffDetachSeq_m_runEvent);
        }
    }

    /// <summary>
    /// Replaces the base lifetime destroy, so the effect lasts until the detach sequence runs.
    /// </summary>
    protected override IEnumerator DestroySelfMethod()
    {
        yield return null;
    }

    IEnumerator OnBuffDetachSeq_m_runEvent(IB_AnimationSequenceDriver actionAniamtion)
    {
        Destroy(gameObject);
        yield return null;
    }

    
    bool checkIfTwoTargetSeqHasCorrectTimePhase(CB_AnimationSequence[] twoTargetSeq)
    {
        if (twoTargetSeq[0].GetTimePhase() == "ON_BUFF_ATTACH" && twoTargetSeq[1].GetTimePhase() == "ON_BUFF_DETACH")
        {
            return true;
        }
        else if (twoTargetSeq[1].GetTimePhase() == "ON_BUFF_ATTACH" && twoTargetSeq[0].GetTimePhase() == "ON_BUFF_DETACH")
        {
            return true;
        }
        return false;
    }
}
