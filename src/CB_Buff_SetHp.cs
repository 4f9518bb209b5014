/*
 * Sets its unit's HP straight to BaseStat, detaches, then queues a HUD refresh.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class CB_Buff_SetHp : CB_Buff_General
{
	public override string GetBuffClassName()
	{
		return "SetHp";
	}

	protected override void OnAttach()
	{
		base.OnAttach();
		BuffInfo info = CSON.FromCSON<BuffInfo>(buffData.m_param);
		unitObject.m_hp = info.BaseStat;
		Detach();
		// Passes the live unit rather than a clone, so the HUD shows the HP as it stands when the
		// queued step runs.
		CB_Coroutine_Utility.Next(WaitUpdateHud(unitObject));
	}

	private IEnumerator WaitUpdateHud(CB_UnitObject unit)
	{
		unit.unitView.UpdateHud();
		yield break;
	}

	public class BuffInfo
	{
		[CSONSerialization("BaseStat")] public int BaseStat;
	}
}
