/*
 * Heals once on attach: the caster computes an amount from the Effect parameter, and the damage
 * type is forced to HEAL. The result goes through the unit's Damage call as buff damage; the buff
 * then detaches and queues an animation plus a HUD refresh.
 */
using System;
using System.Collections;
using IxriTro.Discription.Standard;
using UnityEngine;

//Caster 伤害来源

//计算属性来自父
public class CB_Buff_Heal : CB_Buff_General
{
    public override string GetBuffClassName()
    {
        return "Heal";
    }

    protected override void OnAttach()
    {
        base.OnAttach();

        CB_ActionNode actionNode = CSON.FromCSON<CB_ActionNode>(buffData.m_param);

        CActionEffectInfo actionDamageInfo = CActionReader.ReadActionEffectInfo(buffData.m_param.GetObject("Effect"));

        CB_Damage damage = buffData.casterUnitObject.GetDamage(actionDamageInfo);

        damage.damageType = EB_DamageType.HEAL;

        CB_DamageInfo di = new CB_DamageInfo(damage, actionNode, EB_EffectSource.BUFF);

        unitObject.Damage(di);
        Detach();
        // The snapshot is cloned after Damage has run, so the HUD shows the healed values.
        CB_Coroutine_Utility.Next(WaitUpdateHud(di, unitObject.Clone()));
    }

    IEnumerator WaitUpdateHud(CB_DamageInfo di, CB_UnitObject unitupdate)
    {
        if (unitObject.GetStatus("Health").String == "Dead")
        {
            unitObject.unitView.reference.animationHelper.PlayDead(di);
        }
        else
        {
            unitObject.unitView.reference.animationHelper.PlayDamage(di);
        }

        unitObject.unitView.UpdateHud(unitupdate);
        yield break;
    }
}
