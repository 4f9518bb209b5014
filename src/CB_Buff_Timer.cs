/*
 * Repeating trigger: each tick counts down from TimerTick, and on reaching zero it reattaches the
 * parameter buffs to the holder and restarts the count.
 */
using System.Collections;
using IxriTro.Discription.Standard;

public class CB_Buff_Timer : CB_Buff_General
{
	private class BuffInfo
	{
		public int TimerTick;
	}

	private BuffInfo buffInfo;

	private int timer;

	public const string BuffClassName = "Timer";

	public override string GetBuffClassName()
	{
		return "Timer";
	}

	protected override void OnAttach()
	{
		base.OnAttach();
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		timer = buffInfo.TimerTick;
	}

	protected override IEnumerator OnTick()
	{
		timer--;
		// TimerTick 3 fires on every third tick; zero or less fires on every tick.
		if (timer <= 0)
		{
			timer = buffInfo.TimerTick;
			AttachBuffToTargets(unitObject);
			Triggered();
		}
		yield break;
	}

	public override CIcon GetIcon()
	{
		return null;
	}
}
