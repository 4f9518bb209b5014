/*
 * Buff that reads a Percent value from its parameters on attach. When card-sourced damage of type
 * NONE, physical or magical is about to land, it scales that damage by the percentage and reports
 * itself triggered.
 */
using System;

public class CB_Buff_AttackChange : CB_Buff_General
{
	public override string GetBuffClassName()
	{
		return "AttackChange";
	}

	private BuffInfo buffInfo;

	protected override void OnAttach()
	{
		base.OnAttach();
		
		this.buffInfo = CSON.FromCSON<BuffInfo>(this.buffData.m_param);
		CB_Coroutine_Utility.Next(this.WaitUpdateHud(this.unitObject.Clone()));
	}

	protected override void OnBeforeDamage(CB_UnitObject target, CB_DamageInfo damageSource)
	{
		base.OnBeforeDamage(target, damageSource);
		
		if (damageSource.source == EB_EffectSource.CARD)
		{
			if (damageSource.damage.damageType == EB_DamageType.NONE || 
				damageSource.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE ||
				damageSource.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
			{
				// Example: damage 100 with Percent 25 becomes 125, and with -50 it becomes 50. The
				// int cast truncates toward zero.
				damageSource.damage.damage = (int)(damageSource.damage.damage * (1 + this.buffInfo.Percent / 100f));
				// 更改伤害结算 /触发子buff
				
				this.Triggered();
				
			}
		}
	}
	

	public class BuffInfo
	{
		[CSONSerialization("Percent")]
		public int Percent;
	}
}
