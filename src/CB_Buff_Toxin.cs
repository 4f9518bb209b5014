/*
 * Damage over time. At each start of the holder's turn it builds damage from the caster and the
 * buff's effect info and forces it to real damage. It applies that to the holder as buff damage,
 * queues the hurt or death animation, then runs the base turn-start handling.
 */
using System.Collections;
using IxriTro.Discription.Standard;
using UnityEngine;

public class CB_Buff_Toxin : CB_Buff_General
{
	public class BuffInfo
	{
		[CSONSerialization("BaseStat")]
		public int BaseStat;

		[CSONSerialization("Multiple")]
		public float Multiple;
	}

	private BuffInfo buffInfo;

	public override string GetBuffClassName()
	{
		return "Toxin";
	}

	protected override void OnAttach()
	{
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		base.OnAttach();
		// WaitUpdateHud receives a clone of the unit taken at attach time.
		CB_Coroutine_Utility.Next(WaitUpdateHud(unitObject.Clone()));
	}

	protected override IEnumerator OnSelfTurnStart()
	{
		CActionEffectInfo actionDamageInfo = CActionReader.ReadActionEffectInfo(buffData.m_param);
		CB_Damage damage = buffData.casterUnitObject.GetDamage(actionDamageInfo);
		CB_ActionNode actionNode = CSON.FromCSON<CB_ActionNode>(buffData.m_param);
		damage.damageType = EB_DamageType.REAL_DAMAGE;
		CB_DamageInfo di = unitObject.Damage(new CB_DamageInfo(damage, actionNode, EB_EffectSource.BUFF));
		CB_Coroutine_Utility.Next(DamageAnimation(di));
		Triggered();
		yield return CB_Coroutine.StartNewCoroutine(base.OnSelfTurnStart());
	}

	private IEnumerator DamageAnimation(CB_DamageInfo damage)
	{
		// Only the Healthy and Dead statuses play an animation; any other status just refreshes
		// the HUD.
		if (unitObject.GetStatus("Health").String == "Healthy")
		{
			unitObject.unitView.reference.animationHelper.PlayDamage(damage);
		}
		else if (unitObject.GetStatus("Health").String == "Dead")
		{
			unitObject.unitView.reference.animationHelper.PlayDead(damage);
		}
		unitObject.unitView.UpdateHud();
		yield break;
	}
}
