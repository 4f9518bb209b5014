/*
 * Slows global time while speeding up the acting unit's animator by the same factor, then destroys
 * the sequence object at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CB_AnimationSequence))]
public class CB_AnimationSequence_TimeSlow : MonoBehaviour
{
    public CB_AnimationSequence m_seqence;

    [Space(10)]
    public float slowTime = 5.0f;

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
        // With slowTime 5, timeScale becomes 0.2 and the animator speed becomes 5; the two
        // multiply back to 1, so this unit's animation keeps near normal pace.
        Time.timeScale = 1.0f / slowTime;
        m_seqence.UnitAfter.unitView.reference.animationHelper.animator.speed = slowTime;

        GameObject.Destroy(m_seqence.gameObject);
        yield break;
    }

    static int g_id = 0;
}
