/*
 * One-shot buff that checks for a buff id on attach. It looks either on its own unit or on the
 * targets of an action described by its parameters. If the buff is found it attaches its follow-on
 * buffs with a null list; otherwise it attaches the ElseBuff list, but only when the parameters
 * contain one. It then detaches itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class CB_Buff_BuffCondition : CB_Buff_General
{
	public enum EConditionTarget : int{ SELF = 0,ACTION_TARGET = 1,}
	public override string GetBuffClassName()
	{
		return "BuffCondition";
	}
	
	private BuffInfo buffInfo;
	
	protected override void OnAttach()
	{
		base.OnAttach();

		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		
		// 所在的人检查有没有这个buff
		if(buffInfo.ConditionTarget == EConditionTarget.SELF)
		{
			List<CB_BuffData> buffList = CB_Buff.GetBuffOnUnitByBuffId(unitObject, this.buffInfo.BuffIdExist);
			if(buffList.Count > 0)
			{
				// 包含这个buff
				AttachBuffToTargets(unitObject, null);
			}
			else
			{
				if(buffData.m_param.ContainsKey("ElseBuff"))
				{
					AttachBuffToTargets(unitObject, buffData.m_param.GetArray("ElseBuff"));
				}
			}
		}
		else//检查Action的攻击的人
		{
			// The action node comes from the same parameter object. Its container id selects the
			// action that produces the target list.
			CB_ActionNode actionNode = CSON.FromCSON<CB_ActionNode>(this.buffData.m_param);
			
			List<CB_UnitObject> list = CSingleton<CB_Manager>.Instance.m_actionContainers[actionNode.actionContainer.m_id].m_actionData.m_action.GetTarget(unitObject, actionNode);
			
			bool exist = false;
			
			// The scan stops at the first target carrying the buff, so a single match is enough.
			for(int i = 0; i < list.Count; i++)
			{
				if(CB_Buff.GetBuffIdCount(list[i], buffInfo.BuffIdExist) > 0)
				{
					exist = true;
					break;
				}
			}
			
			if( exist)
			{
				// 包含这个buff
				AttachBuffToTargets(unitObject, null);
			}
			else
			{
				if(buffData.m_param.ContainsKey("ElseBuff"))
				{
					AttachBuffToTargets(unitObject, buffData.m_param.GetArray("ElseBuff"));
				}
			}
		}
		// Detach runs on every branch, so the buff never stays on the unit.
		Detach();
	}

	public class BuffInfo
	{
		[CSONSerialization("BuffIdExist")]
		public string BuffIdExist;
		
		public EConditionTarget ConditionTarget;
	}
}
