/*
 * One-shot buff: for each id in BuffIds it detaches every buff of that id on its unit, then
 * detaches itself.
 */
using System.Collections.Generic;

using UnityEngine;


public class CB_Buff_RemoveBuff : CB_Buff_General
{
	private BuffInfo buffInfo;
	
	public override string GetBuffClassName()
	{
		return "RemoveBuff";
	}

	protected override void OnAttach()
	{
		base.OnAttach();
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		for (int i = 0; i < buffInfo.BuffIds.Count; i++)
		{
			// An id with no match on the unit returns an empty list, so the inner loop does
			// nothing for it.
			List<CB_BuffData> buffExisted = CB_Buff.GetBuffOnUnitByBuffId(unitObject, buffInfo.BuffIds[i]);
			for (int j = 0; j < buffExisted.Count; j++)
			{
				buffExisted[j].m_buff.Detach();
			}
		}
		Detach();
	}

	public override CIcon GetIcon()
	{
		return null;
	}
	
	public class BuffInfo
	{
		public List<string> BuffIds;
	}

	public enum EDoType
	{
		ACTION_NODE,
		SELF,
	}
}
