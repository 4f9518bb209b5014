/*
 * Overrides one named stat with BaseStat whenever its unit's status is read.
 */
using UnityEngine;
using CMath;


public class CB_Buff_StatSet : CB_Buff_General
{
	private BuffInfo buffInfo;
	
	public override string GetBuffClassName()
	{
		return "StatSet";
	}

	protected override void OnAttach()
	{
		base.OnAttach();
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
	}

	/// <summary>
	/// Replaces rather than adds: an integer becomes BaseStat, and a grid value keeps all but its
	/// unit field, which becomes BaseStat. Other keys pass through unchanged.
	/// </summary>
	protected override void OnGetStatus(CSON.Element output)
	{
		if (output.Key == buffInfo.StatType)
		{
			if (output.ElementType == CSON.Element.EElementType.INTEGER)
			{
				output.Int = buffInfo.BaseStat;
			}
			else if (output.ElementType == CSON.Element.EElementType.GRID)
			{
				CGridUnit a = output.GridUnit;
				a.unit = buffInfo.BaseStat;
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
