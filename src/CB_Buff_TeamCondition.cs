/*
 * On attach it checks each target of the applying action against the holder's team. It attaches
 * the parameter buffs to every target that meets the SAME or NOT_SAME rule, then detaches.
 */
using IxriTro.Discription.Standard;

public class CB_Buff_TeamCondition : CB_Buff_General
{
	public enum ECondition
	{
		SAME = 0,
		NOT_SAME = 1
	}

	public class BuffInfo
	{
		public ECondition Condition;
	}

	private BuffInfo buffInfo;

	public override string GetBuffClassName()
	{
		return "TeamCondition";
	}

	protected override void OnAttach()
	{
		base.OnAttach();
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		CB_ActionNode actionNode = ActionNode;
		foreach (CB_UnitObject item in CSingleton<CB_Manager>.Instance.m_actionContainers[actionNode.actionContainer.m_id].m_actionData.m_action.GetTarget(base.unitObject, actionNode))
		{
			if (buffInfo.Condition == ECondition.SAME)
			{
				if (item.m_team == base.unitObject.m_team)
				{
					AttachBuffToTargets(item);
				}
				else if (buffData.m_param.ContainsKey("ElseBuff"))
				{
					// ElseBuff goes on the holder once for every target that fails the rule, so
					// several failing targets apply it several times.
					AttachBuffToTargets(base.unitObject, buffData.m_param.GetArray("ElseBuff"));
				}
			}
			else if (buffInfo.Condition == ECondition.NOT_SAME)
			{
				if (item.m_team != base.unitObject.m_team)
				{
					AttachBuffToTargets(item);
				}
				else if (buffData.m_param.ContainsKey("ElseBuff"))
				{
					AttachBuffToTargets(base.unitObject, buffData.m_param.GetArray("ElseBuff"));
				}
			}
		}
		Detach();
	}
}
