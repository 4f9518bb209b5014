/*
 * After m_delayTime seconds, sets or clears the acting unit's action-idle flag from m_actionIdle,
 * then destroys the sequence object. Run is added to and removed from the sequence's m_runEvent
 * list as the component is enabled and disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CB_AnimationSequence_SetActionIdle : MonoBehaviour
{
    public CB_AnimationSequence m_seqence;

    [Space(10)]
    public bool m_actionIdle = false;
    public float m_delayTime = 0.1f;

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
        yield return new WaitForSeconds(m_delayTime);
        {
            // The unit is read from the driver after the wait, not when Run starts.
            CB_UnitObject unit = actionAniamtion.UnitAfter;
            unit.unitView.reference.animationHelper.SetActionIdle(m_actionIdle);
        }
        GameObject.Destroy(m_seqence.gameObject);
        yield break;
    }
}
