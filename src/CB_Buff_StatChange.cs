/*
 * Adds BaseStat to one named stat whenever its unit's status is read, for as long as the buff
 * stays attached.
 */
using UnityEngine;
using CMath;


public class CB_Buff_StatChange : CB_Buff_General
{
	private BuffInfo buffInfo;
	
	public override string GetBuffClassName()
	{
		return "StatChange";
	}

	protected override void OnAttach()
	{
		base.OnAttach();
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		CB_Coroutine_Utility.Next(WaitUpdateHud(unitObject.Clone()));
	}
	
	/// <summary>
	/// An integer gets BaseStat added; for a grid value only its unit field changes, and the value
	/// is written back. Example: a stat of 5 with BaseStat -2 reads as 3. Other keys and element
	/// types pass through unchanged.
	/// </summary>
	protected override void OnGetStatus(CSON.Element output)
	{
		if (output.Key == buffInfo.StatType)
		{
			if (output.ElementType == CSON.Element.EElementType.INTEGER)
			{
				output.Int += buffInfo.BaseStat;
			}
			else if (output.ElementType == CSON.Element.EElementType.GRID)
			{
				CGridUnit a = output.GridUnit;
				a.unit += buffInfo.BaseStat;
				output.GridUnit = a;
			}
		}
	}

	public class BuffInfo
	{
		[CSONSerialization("StatType")] public string StatType;
		[CSONSerialization("BaseStat")] public int BaseStat;
	}
}
