/*
 * Burns the unit on every tick. After the base tick, the caster computes damage from the buff
 * parameters, which is forced to real damage and applied as buff damage. It then queues an
 * animation with a snapshot of the unit for the HUD and reports itself triggered. A HUD refresh is
 * also queued on attach.
 */
using System;
using System.Collections;
using IxriTro.Discription.Standard;
using UnityEngine;

//Caster 伤害来源

//计算属性来自父
public class CB_Buff_Flame : CB_Buff_General
{

    public class BuffInfo
    {
        [CSONSerialization("BaseStat")] public int BaseStat;
        [CSONSerialization("Multiple")] public float Multiple;
    }


    BuffInfo buffInfo;

    public override string GetBuffClassName()
    {
        return "Flame";
    }

    protected override void OnAttach()
    {
        buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
        base.OnAttach();

        CB_Coroutine_Utility.Next(WaitUpdateHud(unitObject.Clone()));
    }

    protected override IEnumerator OnTick()
    {
        yield return CB_Coroutine.StartNewCoroutine(base.OnTick());

        // The effect info is read from the whole parameter object, not an Effect sub-object.
        CActionEffectInfo actionDamageInfo = CActionReader.ReadActionEffectInfo(buffData.m_param);
        CB_Damage damage = buffData.casterUnitObject.GetDamage(actionDamageInfo);
        CB_ActionNode actionNode = CSON.FromCSON<CB_ActionNode>(buffData.m_param);
        damage.damageType = EB_DamageType.REAL_DAMAGE;
        CB_DamageInfo di = unitObject.Damage(new CB_DamageInfo(damage, actionNode, EB_EffectSource.BUFF));

        CB_Coroutine_Utility.Next(DamageAnimation(di, unitObject.Clone()));

        Triggered();
    }

    IEnumerator DamageAnimation(CB_DamageInfo damage, CB_UnitObject unitupdate)
    {
        // Only Healthy and Dead play an animation; any other status still gets the HUD refresh.
        if (unitObject.GetStatus("Health").String == "Healthy")
        {
            unitObject.unitView.reference.animationHelper.PlayDamage(damage);
        }
        else if (unitObject.GetStatus("Health").String == "Dead")
        {
            unitObject.unitView.reference.animationHelper.PlayDead(damage);
        }
        unitObject.unitView.UpdateHud(unitupdate);
        yield break;
    }
}
