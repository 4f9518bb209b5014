/*
 * Conditional buff. On attach it gets the targets of the action that applied it. If any target
 * other than the holder meets the configured distance comparison, the parameter buffs go to the
 * holder; otherwise the optional ElseBuff list does. It then detaches.
 */
using IxriTro.Discription.Standard;
using UnityEngine;
using CMath;

public class CB_Buff_TargetDistanceCondition : CB_Buff_General
{
	public enum ECompareType
	{
		Less = 0,
		LessEqual = 1,
		Greater = 2,
		GreaterEqual = 3,
	}

	public class BuffInfo
	{
		[CSONSerialization("CompareType")]
		public ECompareType CompareType;

		[CSONSerialization("TargetDistance")]
		public CGridUnit _TargetDistance;

		[CSONSerialization("TargetDistanceGrade")]
		public string _TargetDistanceGrade;

		public CGridUnit TargetDistance
		{
			get
			{
				// A grade, when given, overrides the raw TargetDistance.
				if (string.IsNullOrEmpty(_TargetDistanceGrade))
				{
					return _TargetDistance;
				}
				return CActionReader.AREA_CONSTANT.GetActionDistanceByGrade(_TargetDistanceGrade);
			}
		}
	}

	private BuffInfo buffInfo;

	public override string GetBuffClassName()
	{
		return "TargetDistanceCondition";
	}

	protected override void OnAttach()
	{
		base.OnAttach();
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		Debug.Log(base.ActionNode.actionContainer);
		bool flag = false;
		// Targets come from the applying action container's action, evaluated with the holder as
		// the acting unit.
		foreach (CB_UnitObject item in CSingleton<CB_Manager>.Instance.m_actionContainers[base.ActionNode.actionContainer.m_id].m_actionData.m_action.GetTarget(base.unitObject, base.ActionNode))
		{
			if (item.m_id == base.unitObject.m_id)
			{
				continue;
			}
			switch (buffInfo.CompareType)
			{
			case ECompareType.Less:
				// The distance between centres is compared with both radii plus TargetDistance:
				// radii 0.5 and 0.5 with TargetDistance 2 give 3, so Less holds for any centre
				// distance below 3.
				if ((item.m_radius + base.unitObject.m_radius + buffInfo.TargetDistance).unit > CGridVector.Distance(item.m_position, base.unitObject.m_position).unit)
				{
					flag = true;
				}
				break;
			case ECompareType.LessEqual:
				if ((item.m_radius + base.unitObject.m_radius + buffInfo.TargetDistance).unit >= CGridVector.Distance(item.m_position, base.unitObject.m_position).unit)
				{
					flag = true;
				}
				break;
			case ECompareType.Greater:
				if ((item.m_radius + base.unitObject.m_radius + buffInfo.TargetDistance).unit < CGridVector.Distance(item.m_position, base.unitObject.m_position).unit)
				{
					flag = true;
				}
				break;
			case ECompareType.GreaterEqual:
				if ((item.m_radius + base.unitObject.m_radius + buffInfo.TargetDistance).unit <= CGridVector.Distance(item.m_position, base.unitObject.m_position).unit)
				{
					flag = true;
				}
				break;
			}
			// The first matching target settles the result; the rest are not checked.
			if (flag)
			{
				break;
			}
		}
		if (flag)
		{
			AttachBuffToTargets(base.unitObject);
		}
		else if (buffData.m_param.ContainsKey("ElseBuff"))
		{
			AttachBuffToTargets(base.unitObject, buffData.m_param.GetArray("ElseBuff"));
		}
		Detach();
	}
}
