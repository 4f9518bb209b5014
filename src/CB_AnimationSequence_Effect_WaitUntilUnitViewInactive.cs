/*
 * Delays the spawn until the unit view's own GameObject is inactive, polling once per frame, after
 * the inherited spawn condition has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CB_AnimationSequence_Effect_WaitUntilUnitViewInactive : CB_AnimationSequence_Effect_ExtraCheckIsUnitViewActive
{
    protected override bool ShouldDoExtraWaitCoroutineUntilSpawn()
    {
        return true;
    }

    protected override IEnumerator ExtraWaitCoroutineUntilSpawn()
    {
        while (m_seqence.UnitBefore.unitView.gameObject.activeSelf)
        {
            yield return null;
        }
    }
}
