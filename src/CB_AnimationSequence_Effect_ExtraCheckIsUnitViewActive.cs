/*
 * Adds a spawn condition on whether the unit view before the sequence is active and enabled.
 * SpawnAnyway skips the check, and the other two modes show the effect only in the matching state.
 */
using UnityEngine;


public class CB_AnimationSequence_Effect_ExtraCheckIsUnitViewActive : CB_AnimationSequence_Effect
{
    public SpawnCondition spawnCondition;
    public enum SpawnCondition
    {
        SpawnAnyway,
        SpawnIfUnitViewActive,
        SpawnIfUnitViewInactive,
    }

    protected override bool EnableConditionTest()
    {
        if(spawnCondition == SpawnCondition.SpawnAnyway)
            return true;
        var isActive = m_seqence.UnitBefore.unitView.isActiveAndEnabled;
        if (spawnCondition == SpawnCondition.SpawnIfUnitViewActive && isActive)
            return true;
        if (spawnCondition == SpawnCondition.SpawnIfUnitViewInactive && !isActive)
            return true;
        return false;
    }
}
