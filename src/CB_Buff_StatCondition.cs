/*
 * One-shot stat check: compares the stat's Float value with Value, attaches the default buffs on
 * success or the ElseBuff array on failure, then detaches.
 */
using UnityEngine;


public class CB_Buff_StatCondition : CB_Buff_General
{
	private BuffInfo buffInfo;
	
	public override string GetBuffClassName()
	{
		return "StatCondition";
	}

	protected override void OnAttach()
	{
		base.OnAttach();
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		// Only SELF is evaluated; with ACTION_TARGET nothing is attached, yet the buff still
		// detaches.
		if (buffInfo.ConditionTarget == EConditionTarget.SELF)
		{
			var output = unitObject.GetStatus(buffInfo.Stat);
			bool result = false;
			// Example: stat 30, LessEqual, Value 30 gives true; an unlisted CompareType leaves
			// result false.
			switch (buffInfo.CompareType)
			{
				case ECompareType.Less:
					result = output.Float < buffInfo.Value;
					break;
				case ECompareType.LessEqual:
					result = output.Float <= buffInfo.Value;
					break;
				case ECompareType.Greater:
					result = output.Float > buffInfo.Value;
					break;
				case ECompareType.GreaterEqual:
					result = output.Float >= buffInfo.Value;
					break;
				default:
					break;
			}
			if (result)
			{
				AttachBuffToTargets(unitObject, null, null);
			}
			else if (buffData.m_param.ContainsKey("ElseBuff"))
			{
				// Without an ElseBuff key a failed check attaches nothing.
				AttachBuffToTargets(unitObject, buffData.m_param.GetArray("ElseBuff"), null);
			}
		}
		Detach();
	}

	public enum ECompareType
	{
		Less,
		LessEqual,
		Greater,
		GreaterEqual,
	}

	public enum EConditionTarget
	{
		SELF,
		ACTION_TARGET,
	}

	public class BuffInfo
	{
		[CSONSerialization("CompareType")] public ECompareType CompareType;
		public EConditionTarget ConditionTarget;
		public string Stat = string.Empty;
		public float Value;
	}
}
