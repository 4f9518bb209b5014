/*
 * Walks the acting unit to the action node's end position, with the camera following any unit not
 * on Player1's team. Run waits for the helper's move coroutine to finish, releases the camera,
 * sends END to the driver and destroys the sequence object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CB_AnimationSequence_UnitWalk : MonoBehaviour
{
    public CB_AnimationSequence m_seqence;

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

    IEnumerator Run(IB_AnimationSequenceDriver actionAnimation)
    { // Camera Follow all the way move
        if (m_seqence.UnitAfter.m_team != EB_Team.Player1)
        {
            CBUI_ViewControl.Instance.CameraStartFollows(m_seqence.UnitAfter.unitView.transform);
        }

        // Bumping the register id makes any earlier clip sequence still waiting on this unit skip
        // its idle return, so that return does not interrupt the walk.
        m_seqence.UnitAfter.unitView.reference.animationHelper.AnimationRegisterId++;
        yield return CB_Coroutine.StartNewCoroutine(m_seqence.UnitAfter.unitView.reference.animationHelper.PlayMove(m_seqence.UnitAfter.unitView.transform, m_seqence.ActionNode.m_posUnitEnd.ToVector3()));

        if (m_seqence.UnitAfter.m_team != EB_Team.Player1)
        {
            CBUI_ViewControl.Instance.CameraStopFollows();
        }
        // END goes straight to the driver, only after the move has finished and the camera follow
        // has stopped.
        actionAnimation.SetTimePhase(CB_AnimationSequence.TimePhase.END);
        GameObject.Destroy(m_seqence.gameObject);
        yield break;
    }
}
