/*
 * Registers a run event that waits delayTime seconds and then destroys the sequence's GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CB_AnimationSequence))]
public class CB_AnimationSequence_Delete : MonoBehaviour
{
    public CB_AnimationSequence m_seqence;

    [Space(10)]
    public float delayTime = 0.5f;

    void Reset()
    {
        m_seqence = GetComponent<CB_AnimationSequence>();
    }

    private void OnEnable()
    {
        m_seqence.m_runEvent.Add(Run);
    }

    private void OnDisable()
    {
        m_seqence.m_runEvent.Remove(Run);
    }

    IEnumerator Run(IB_AnimationSequenceDriver actionAniamtion)
    {
        // WaitForSeconds uses scaled time, so a slowed timeScale lengthens this delay.
        yield return new WaitForSeconds(delayTime);

        GameObject.Destroy(m_seqence.gameObject);
    }
}
