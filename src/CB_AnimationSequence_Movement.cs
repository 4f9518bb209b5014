/*
 * Slides the unit's view from the action node's start position to its end position over
 * m_movementTime seconds, shaped by a curve. Run sets timer, start and end; Update then moves the
 * unit each frame while timer is positive. Run waits until Update has run timer down to zero, then
 * destroys the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CB_AnimationSequence))]
public class CB_AnimationSequence_Movement : MonoBehaviour
{
    public CB_AnimationSequence m_seqence;

    [Space(10)]
    public AnimationCurve m_locationTimeMap = new AnimationCurve();
    public float m_movementTime = 0.5f;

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

    /// <summary>
    /// Countdown in seconds; the initial -1 keeps Update idle until Run starts.
    /// </summary>
    float timer = -1;
    Vector3 start = Vector3.zero;
    Vector3 end = Vector3.zero;

    // Update is called once per frame
    void Update()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            // Clamping to zero makes the last frame evaluate the curve at exactly 1.
            if (timer < 0)
            {
                timer = 0;
            }
            // normTime runs from 0 to 1. For example, m_movementTime 0.5 and timer 0.125 give 1 -
            // 0.25 = 0.75.
            float normTime = 1 - (timer / m_movementTime);
            float factor = m_locationTimeMap.Evaluate(normTime);
            m_seqence.UnitBefore.unitView.transform.localPosition = Vector3.Lerp(start, end, factor);
        }
    }

    IEnumerator Run(IB_AnimationSequenceDriver actionAniamtion)
    {
        timer = m_movementTime;
        start = m_seqence.ActionNode.m_posUnitStart.ToVector3();
        end = m_seqence.ActionNode.m_posUnitEnd.ToVector3();

        while(timer > 0)
        {
            yield return 0;
        }

        Destroy(m_seqence.gameObject);
    }
}
