/*
 * One-shot buff: when the manager's current unit is on Player1, it calls AttachBuff on that unit
 * for UnitInactive with Turn 1, passing this buff's unit, then detaches at once.
 */
using UnityEngine;


public class CB_Buff_PlayerEndTurn : CB_Buff_General
{
	public override string GetBuffClassName()
	{
		return "PlayerEndTurn";
	}
	
	protected override void OnAttach()
	{
		base.OnAttach();
		if (CSingleton<CB_Manager>.Instance.m_currentUnit.m_team == EB_Team.Player1)
		{
			CSON buffParam = new CSON();
			buffParam["Turn"].Int = 1;
			CSingleton<CB_Manager>.Instance.m_currentUnit.AttachBuff(unitObject, "UnitInactive", buffParam);
		}
		Detach();
	}
}
