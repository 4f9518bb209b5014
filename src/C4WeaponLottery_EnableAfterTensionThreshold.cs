/*
 * Shows this object only while tension is at or above enableOnEnterTensionLevel. Its handler stays
 * subscribed while the object is inactive, so it can turn the object back on.
 */
using UnityEngine;

public class C4WeaponLottery_EnableAfterTensionThreshold : C4WeaponLottery_AbstractTensionLevelVisualUser
{
    public int enableOnEnterTensionLevel = 1;

    protected override void Instance_OnTensionLevelChange(int newTensionLevel)
    {
        this.gameObject.SetActive(newTensionLevel >= enableOnEnterTensionLevel);
    }
}
