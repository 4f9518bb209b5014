/*
 * Base for tension-driven visuals. Start subscribes the subclass's handler to
 * OnTensionLevelChange, so subclasses that replace Start must call base.Start.
 */
using UnityEngine;

public abstract class C4WeaponLottery_AbstractTensionLevelVisualUser : MonoBehaviour
{
    protected abstract void Instance_OnTensionLevelChange(int newTensionLevel);

    protected virtual void Start()
    {
        CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.OnTensionLevelChange += Instance_OnTensionLevelChange;
    }
}
