/*
 * Shows the effect only when Random.value is at most enableChance, so 0.5 passes about half the
 * time.
 */
using UnityEngine;

public class CB_AnimationSequence_Effect_ChanceEnable : CB_AnimationSequence_Effect
{
    [Space(10)]
    [Header("% Chance enable")]
    [Range(0,1)]
	public float enableChance = 0.5f;

    protected override bool EnableConditionTest()
    {
        return UnityEngine.Random.value <= enableChance;
    }
}
