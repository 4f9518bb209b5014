/*
 * Makes its unit spend each of its turn starts on a forced wait action. OnAttach reads BaseStat
 * and queues a HUD refresh with a clone of the unit; after the base turn-start routine, a wait
 * action costing BaseStat is appended to the current turn and played.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class CB_Buff_Paralysis : CB_Buff_General
{
	private BuffInfo buffInfo;
	
	public override string GetBuffClassName()
	{
		return "Paralysis";
	}

	protected override void OnAttach()
	{
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		base.OnAttach();
		CB_Coroutine_Utility.Next(WaitUpdateHud(unitObject.Clone()));
	}
	
	protected override IEnumerator OnSelfTurnStart()
	{
		yield return CB_Coroutine.StartNewCoroutine(base.OnSelfTurnStart());
		{
			// The action id comes from the game constant ActionId, key Wait; if no action data is
			// found, nothing is queued and Triggered is not called.
			string actionId = CGameSetting.Get().GameConstant.GetObject("ActionId").GetString("Wait", string.Empty);
			
			CB_ActionData actionData = CDatabase.getActionData(actionId);
			if (actionData != null)
			{
				actionData = actionData.Clone();
				// SP is set to BaseStat on the cloned data before the node is built from it.
				actionData.m_SP = buffInfo.BaseStat;
				CB_ActionNode node = CB_ActionNode.Build(actionData, unitObject);
				node.m_posUnitStart = unitObject.m_position;
				node.m_posUnitEnd = unitObject.m_position;
				node.m_actionPosition = unitObject.m_position;
				// Start, end and action positions all equal the unit's position, so the node stays
				// in place; it is played by its index in the list, Count - 1.
				CSingleton<CB_Manager>.Instance.m_currentTurnData.m_actions.Add(node);
				CB_Coroutine.StartNewCoroutine(unitObject.unitView.OnSingleAction(CSingleton<CB_Manager>.Instance.m_currentTurnData, CSingleton<CB_Manager>.Instance.m_currentTurnData.m_actions.Count - 1));
				CB_Coroutine_Utility.Next(WaitDoAnimation(buffInfo.BaseStat));
				Triggered();
			}
		}
	}
	
	/// <summary>
	/// Example: BaseStat 3 plays a time change of -3; the damage animation is skipped when the
	/// Health status reads Dead.
	/// </summary>
	private IEnumerator WaitDoAnimation(int timechange)
	{
		if (unitObject.GetStatus("Health").String != "Dead")
		{
			unitObject.unitView.reference.animationHelper.PlayDamage(null);
		}
		unitObject.unitView.reference.animationHelper.PlayTimeChange(-timechange);
		unitObject.unitView.UpdateHud();
		yield break;
	}

	public class BuffInfo
	{
		[CSONSerialization("BaseStat")] public int BaseStat;
	}
}
