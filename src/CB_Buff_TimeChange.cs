/*
 * Lowers the holder's delay by BaseStat, never below zero, and places it at the head or tail of
 * the delay order. It then detaches and queues the time-change animation.
 */
using System.Collections;
using UnityEngine;

public class CB_Buff_TimeChange : CB_Buff_General
{
	public enum DelayPosition
	{
		TAIL = 0,
		HEAD = 1
	}

	public class BuffInfo
	{
		[CSONSerialization("BaseStat")]
		public int BaseStat;

		public DelayPosition DelayPosition;
	}

	public override string GetBuffClassName()
	{
		return "TimeChange";
	}

	protected override void OnAttach()
	{
		base.OnAttach();
		BuffInfo buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		// A delay of 5 with BaseStat 2 gives 3; a negative BaseStat raises the delay.
		int num = Mathf.Max(unitObject.m_delay.m_delay - buffInfo.BaseStat, 0);
		// A unit already at zero delay that stays at zero always goes to the head, whatever
		// DelayPosition says.
		if (unitObject.m_delay.m_delay == 0 && num == 0)
		{
			unitObject.m_delay.SetToDelayHead(num);
		}
		else if (buffInfo.DelayPosition == DelayPosition.TAIL)
		{
			unitObject.m_delay.SetToDelayTail(num);
		}
		else if (buffInfo.DelayPosition == DelayPosition.HEAD)
		{
			unitObject.m_delay.SetToDelayHead(num);
		}
		Detach();
		CB_Coroutine_Utility.Next(WaitAnima(buffInfo.BaseStat));
	}

	private IEnumerator WaitAnima(int time)
	{
		unitObject.unitView.reference.animationHelper.PlayTimeChange(time);
		yield break;
	}
}
