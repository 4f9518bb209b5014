/*
 * Applies one hit on attach: the caster turns the Effect entry of the buff parameters into damage,
 * and the unit takes it as buff-sourced damage. A death or hurt animation is then queued, and the
 * buff detaches.
 */
using System;
using System.Collections;
using IxriTro.Discription.Standard;
using UnityEngine;

//Caster 伤害来源

public class CB_Buff_Damage : CB_Buff
{
    public override string GetBuffClassName()
    {
        return "Damage";
    }

    protected override void OnAttach()
    {
        CB_ActionNode actionNode = CSON.FromCSON<CB_ActionNode>(buffData.m_param);
        CActionEffectInfo actionDamageInfo = CActionReader.ReadActionEffectInfo(buffData.m_param.GetObject("Effect"));
        CB_Damage damage = buffData.casterUnitObject.GetDamage(actionDamageInfo);
        CB_DamageInfo di = unitObject.Damage(new CB_DamageInfo(damage, actionNode, EB_EffectSource.BUFF));
        // The counter is raised only while the animation coroutine is handed to Next, then
        // restored.
        CB_Coroutine_Utility.SubAction++;
        CB_Coroutine_Utility.Next(WaitDoAnimation(di));
        CB_Coroutine_Utility.SubAction--;

        Detach();
    }

    IEnumerator WaitDoAnimation(CB_DamageInfo di)
    {
        // Health is read when the queued step runs; any status other than Dead plays the hurt
        // animation.
        if (unitObject.GetStatus("Health").String == "Dead")
        {
            unitObject.unitView.reference.animationHelper.PlayDead(di);
        }
        else
        {
            unitObject.unitView.reference.animationHelper.PlayDamage(di);
        }
        unitObject.unitView.UpdateHud();
        yield break;
    }
}
