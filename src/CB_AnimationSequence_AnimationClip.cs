/*
 * Plays an action clip on the acting unit when its sequence runs, then destroys the sequence
 * object. OnEnable adds Run to the sequence's m_runEvent list and OnDisable removes it, so Run
 * only fires while this component is enabled. The unit comes from the driver passed to Run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CB_AnimationSequence))]
public class CB_AnimationSequence_AnimationClip : MonoBehaviour
{
    public CB_AnimationSequence m_seqence;

    [Space(10)]
    public AnimationClip m_animationClip;
    public AnimationClip m_weaponAnimationClip;
    public bool m_actionIdle = false;
    public bool m_BackToIdle = true;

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
        if (m_actionIdle == false)
        {
            CB_UnitObject unit = actionAniamtion.UnitAfter;
            // Bumping the register id claims the unit's animation helper. If another sequence
            // bumps it while this clip plays, the ids differ and the idle return below is skipped,
            // so the newer animation is not cut off.
            unit.unitView.reference.animationHelper.AnimationRegisterId++;
            int cur = unit.unitView.reference.animationHelper.AnimationRegisterId;

            float length = m_animationClip.length;
            float timePlay = Time.timeSinceLevelLoad;

            yield return CB_Coroutine.StartNewCoroutine(unit.unitView.reference.animationHelper.PlayAction(m_animationClip, m_weaponAnimationClip));

            if (m_BackToIdle && unit.unitView.reference.animationHelper.AnimationRegisterId == cur)
            {
                unit.unitView.reference.animationHelper.PlayIdle();
            }
        }
        else
        {
            // Action-idle mode plays no one-shot clip: it sets the clips as the action, turns on
            // action idle and plays idle at once.
            CB_UnitObject unit = actionAniamtion.UnitAfter;
            unit.unitView.reference.animationHelper.SetAction(m_animationClip, m_weaponAnimationClip, true);
            unit.unitView.reference.animationHelper.SetActionIdle(true);
            unit.unitView.reference.animationHelper.PlayIdle();
        }

        // The sequence object is destroyed in both branches; in the first, only after the clip's
        // coroutine finishes.
        GameObject.Destroy(m_seqence.gameObject);
    }
}
