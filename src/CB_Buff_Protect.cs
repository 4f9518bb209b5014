/*
 * Cancels damage of a configured type and answers such hits with its buffs. An empty or null
 * DamageType covers NONE, physical and magical damage; "Phy" covers only physical, "Mag" only
 * magical, and any other string matches nothing.
 */
using UnityEngine;


public class CB_Buff_Protect : CB_Buff_General
{
	private BuffInfo buffInfo;
	
	public const string BuffClassName = "Protect";
	public override string GetBuffClassName()
	{
		return BuffClassName;
	}

	protected override void OnAttach()
	{
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		base.OnAttach();
	}

	/// <summary>
	/// Sets the incoming amount to zero before it is applied; HEAL and other types pass untouched.
	/// Example: with "Phy", a magical hit of 7 stays 7.
	/// </summary>
	protected override void OnBeforeBeingDamage(CB_UnitObject target, CB_DamageInfo damageInfo)
	{
		base.OnBeforeBeingDamage(target, damageInfo);
		if (string.IsNullOrEmpty(buffInfo.DamageType))
		{
			if (damageInfo.damage.damageType == EB_DamageType.NONE || damageInfo.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE || damageInfo.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
			{
				damageInfo.damage.damage = 0;
			}
		}
		if (buffInfo.DamageType == "Phy")
		{
			if (damageInfo.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE)
			{
				damageInfo.damage.damage = 0;
			}
		}
		if (buffInfo.DamageType == "Mag")
		{
			if (damageInfo.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
			{
				damageInfo.damage.damage = 0;
			}
		}
	}

	/// <summary>
	/// Attaches to the damager for each matching hit whatever its amount, so hits zeroed in
	/// OnBeforeBeingDamage still fire.
	/// </summary>
	protected override void OnAfterBeingDamage(CB_UnitObject damager, CB_DamageInfo damageInfo)
	{
		if (string.IsNullOrEmpty(buffInfo.DamageType))
		{
			if (damageInfo.damage.damageType == EB_DamageType.NONE || damageInfo.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE || damageInfo.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
			{
				AttachBuffToTargets(damager, null, null);
				Triggered();
			}
		}
		if (buffInfo.DamageType == "Phy")
		{
			if (damageInfo.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE)
			{
				AttachBuffToTargets(damager, null, null);
				Triggered();
			}
		}
		if (buffInfo.DamageType == "Mag")
		{
			if (damageInfo.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
			{
				AttachBuffToTargets(damager, null, null);
				Triggered();
			}
		}
	}

	public class BuffInfo
	{
		public string DamageType;
	}
}
