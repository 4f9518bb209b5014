/*
 * Fires its configured buffs when one chosen battle event happens. OnAttach reads the event and a
 * RefreshActionNode flag from the buff's parameters. Each hook runs its base hook to completion,
 * then compares buffInfo.Event with its own event and, on a match, calls AttachBuffToTargets and
 * Triggered. Most action hooks pass the param's "Buff" array and the serialized action node; move,
 * discard and the non-action hooks pass null for both, and the damage hooks attach to the other
 * unit of the exchange rather than the owner.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class CB_Buff_OnEvent : CB_Buff_General
{
	private BuffInfo buffInfo;
	
	public const string BuffClassName = "OnEvent";
	public override string GetBuffClassName()
	{
		return BuffClassName;
	}
	
	protected override void OnAttach()
	{
		base.OnAttach();
		// buffInfo is filled here, after the base attach, and every hook below reads it.
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
	}

	/// <summary>
	/// Parameter shape read from buffData.m_param: which event fires the buff, and whether action
	/// hooks store the current node back into the params.
	/// </summary>
	private class BuffInfo
	{
		public EventType Event;
		/// <summary>
		/// When true, each action hook writes the node into buffData.m_param with RepaceElement
		/// before the event check, whatever event is configured.
		/// </summary>
		public bool RefreshActionNode;
	}
	
	private enum EventType
	{
		DEAD,
		BEFORE_DEAD,
		TICK,
		BEFORE_ACTION,
		AFTER_ACTION,
		BEFORE_USE_CARD,
		AFTER_USE_CARD,
		AFTER_MOVE,
		AFTER_DISCARD,
		BEFORE_ANY_UNIT_ACTION,
		AFTER_ANY_UNIT_ACTION,
		ON_SELF_TURN_START,
		ON_SELF_TURN_END,
		ON_TURN_END,
		ON_AFTER_DAMAGE,
		ON_AFTER_HEAL,
		ON_AFTER_BEING_DAMAGE,
	}

	/// <summary>
	/// Steps the base hook inline through StartSeamlessCoroutine, yielding each of its values, so
	/// the base work ends before this buff reacts to the owner's own action.
	/// </summary>
	protected override IEnumerator OnBeforeSelfAction(CB_ActionNode actionNode)
	{
		IEnumerator baseRoutine = CB_Coroutine.StartSeamlessCoroutine(base.OnBeforeSelfAction(actionNode));
		while (baseRoutine.MoveNext())
		{
			yield return baseRoutine.Current;
		}
		if (buffInfo.RefreshActionNode)
		{
			buffData.m_param.RepaceElement(CSON.ToCSON<CB_ActionNode>(actionNode));
		}
		if (buffInfo.Event == EventType.BEFORE_ACTION)
		{
			// The owner is the unit passed, with the "Buff" array and the node serialized by
			// ToCSON as context.
			AttachBuffToTargets(unitObject, buffData.m_param.GetArray("Buff"), CSON.ToCSON<CB_ActionNode>(actionNode));
			Triggered();
		}
		else if (buffInfo.Event == EventType.BEFORE_USE_CARD)
		{
			// ReadActionNodeInfo looks up the node's category for the owner; BEFORE_ACTION, by
			// contrast, fires on every self action.
			IxriTro.Discription.Standard.CActionReader.CActionNodeInfo actionNodeInfo = IxriTro.Discription.Standard.CActionReader.ReadActionNodeInfo(unitObject, actionNode);
			// Only actions whose category is CARD count as card use here.
			if (actionNodeInfo.ActionType == CB_ActionData.EActionCategory.CARD)
			{
				AttachBuffToTargets(unitObject, buffData.m_param.GetArray("Buff"), CSON.ToCSON<CB_ActionNode>(actionNode));
				Triggered();
			}
		}
		yield break;
	}

	/// <summary>
	/// Same pattern as OnBeforeSelfAction for the owner's finished action, with move and discard
	/// triggers that pass null in place of the Buff array and node.
	/// </summary>
	protected override IEnumerator OnAfterSelfAction(CB_ActionNode actionNode)
	{
		IEnumerator baseRoutine = CB_Coroutine.StartSeamlessCoroutine(base.OnAfterSelfAction(actionNode));
		while (baseRoutine.MoveNext())
		{
			yield return baseRoutine.Current;
		}
		if (buffInfo.RefreshActionNode)
		{
			buffData.m_param.RepaceElement(CSON.ToCSON<CB_ActionNode>(actionNode));
		}
		if (buffInfo.Event == EventType.AFTER_ACTION)
		{
			AttachBuffToTargets(unitObject, buffData.m_param.GetArray("Buff"), CSON.ToCSON<CB_ActionNode>(actionNode));
			Triggered();
		}
		else if (buffInfo.Event == EventType.AFTER_USE_CARD)
		{
			IxriTro.Discription.Standard.CActionReader.CActionNodeInfo actionNodeInfo = IxriTro.Discription.Standard.CActionReader.ReadActionNodeInfo(unitObject, actionNode);
			if (actionNodeInfo.ActionType == CB_ActionData.EActionCategory.CARD)
			{
				AttachBuffToTargets(unitObject, buffData.m_param.GetArray("Buff"), CSON.ToCSON<CB_ActionNode>(actionNode));
				Triggered();
			}
		}
		else if (buffInfo.Event == EventType.AFTER_MOVE)
		{
			IxriTro.Discription.Standard.CActionReader.CActionNodeInfo actionNodeInfo = IxriTro.Discription.Standard.CActionReader.ReadActionNodeInfo(unitObject, actionNode);
			if (actionNodeInfo.ActionType == CB_ActionData.EActionCategory.MOVE)
			{
				AttachBuffToTargets(unitObject, null, null);
				Triggered();
			}
		}
		else if (buffInfo.Event == EventType.AFTER_DISCARD)
		{
			IxriTro.Discription.Standard.CActionReader.CActionNodeInfo actionNodeInfo = IxriTro.Discription.Standard.CActionReader.ReadActionNodeInfo(unitObject, actionNode);
			if (actionNodeInfo.ActionType == CB_ActionData.EActionCategory.DISCARD)
			{
				AttachBuffToTargets(unitObject, null, null);
				Triggered();
			}
		}
		yield break;
	}

	/// <summary>
	/// Fires for whichever unit acts, not just the owner: the acting unit, not unitObject, is
	/// passed to AttachBuffToTargets.
	/// </summary>
	protected override IEnumerator OnBeforeAnyUnitAction(CB_UnitObject unit, CB_ActionNode actionNode)
	{
		IEnumerator baseRoutine = CB_Coroutine.StartSeamlessCoroutine(base.OnBeforeAnyUnitAction(unit, actionNode));
		while (baseRoutine.MoveNext())
		{
			yield return baseRoutine.Current;
		}
		if (buffInfo.RefreshActionNode)
		{
			buffData.m_param.RepaceElement(CSON.ToCSON<CB_ActionNode>(actionNode));
		}
		if (buffInfo.Event == EventType.BEFORE_ANY_UNIT_ACTION)
		{
			AttachBuffToTargets(unit, buffData.m_param.GetArray("Buff"), CSON.ToCSON<CB_ActionNode>(actionNode));
			Triggered();
		}
		yield break;
	}

	protected override IEnumerator OnAfterAnyUnitAction(CB_UnitObject unit, CB_ActionNode actionNode)
	{
		IEnumerator baseRoutine = CB_Coroutine.StartSeamlessCoroutine(base.OnAfterAnyUnitAction(unit, actionNode));
		while (baseRoutine.MoveNext())
		{
			yield return baseRoutine.Current;
		}
		if (buffInfo.RefreshActionNode)
		{
			buffData.m_param.RepaceElement(CSON.ToCSON<CB_ActionNode>(actionNode));
		}
		if (buffInfo.Event == EventType.AFTER_ANY_UNIT_ACTION)
		{
			AttachBuffToTargets(unit, buffData.m_param.GetArray("Buff"), CSON.ToCSON<CB_ActionNode>(actionNode));
			Triggered();
		}
		yield break;
	}

	/// <summary>
	/// RefreshActionNode is not consulted here or in any later hook, only in the four action hooks.
	/// </summary>
	protected override IEnumerator OnTick()
	{
		IEnumerator baseRoutine = CB_Coroutine.StartSeamlessCoroutine(base.OnTick());
		while (baseRoutine.MoveNext())
		{
			yield return baseRoutine.Current;
		}
		if (buffInfo.Event == EventType.TICK)
		{
			AttachBuffToTargets(unitObject, null, null);
			Triggered();
		}
		yield break;
	}

	/// <summary>
	/// BEFORE_DEAD is checked here and DEAD in OnAfterUnitDead; neither of these calls the base
	/// method.
	/// </summary>
	protected override void OnBeforeUnitDead()
	{
		if (buffInfo.Event == EventType.BEFORE_DEAD)
		{
			AttachBuffToTargets(unitObject, null, null);
			Triggered();
		}
	}

	protected override void OnAfterUnitDead()
	{
		if (buffInfo.Event == EventType.DEAD)
		{
			AttachBuffToTargets(unitObject, null, null);
			Triggered();
		}
	}

	/// <summary>
	/// Turn hooks wait on the base routine through StartNewCoroutine instead of stepping it inline;
	/// ON_TURN_END is served by OnTurnEnd and ON_SELF_TURN_END by OnSelfTurnEnd.
	/// </summary>
	protected override IEnumerator OnSelfTurnStart()
	{
		yield return CB_Coroutine.StartNewCoroutine(base.OnSelfTurnStart());
		if (buffInfo.Event == EventType.ON_SELF_TURN_START)
		{
			AttachBuffToTargets(unitObject, null, null);
			Triggered();
		}
		yield break;
	}

	protected override IEnumerator OnTurnEnd()
	{
		yield return CB_Coroutine.StartNewCoroutine(base.OnTurnEnd());
		if (buffInfo.Event == EventType.ON_TURN_END)
		{
			AttachBuffToTargets(unitObject, null, null);
			Triggered();
		}
		yield break;
	}

	protected override IEnumerator OnSelfTurnEnd()
	{
		yield return CB_Coroutine.StartNewCoroutine(base.OnSelfTurnEnd());
		if (buffInfo.Event == EventType.ON_SELF_TURN_END)
		{
			AttachBuffToTargets(unitObject, null, null);
			Triggered();
		}
		yield break;
	}

	/// <summary>
	/// Fires only for card-sourced damage of type NONE, PHYISCAL_DAMAGE or MAGICAL_DAMAGE with an
	/// amount above zero, and the damager receives the buffs. Example: a card's magical hit of 5
	/// fires; a hit of 0 or a HEAL does not.
	/// </summary>
	protected override void OnAfterBeingDamage(CB_UnitObject damager, CB_DamageInfo damageSource)
	{
		base.OnAfterBeingDamage(damager, damageSource);
		if (damageSource.source == EB_EffectSource.CARD)
		{
			if (buffInfo.Event == EventType.ON_AFTER_BEING_DAMAGE)
			{
				if (damageSource.damage.damageType == EB_DamageType.NONE || damageSource.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE || damageSource.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
				{
					if (damageSource.damage.damage > 0)
					{
						AttachBuffToTargets(damager, null, null);
						Triggered();
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirror of OnAfterBeingDamage from the dealer's side: buffs go to the unit that was hit.
	/// </summary>
	protected override void OnAfterDamage(CB_UnitObject target, CB_DamageInfo damageSource)
	{
		base.OnAfterDamage(target, damageSource);
		if (damageSource.source == EB_EffectSource.CARD)
		{
			if (buffInfo.Event == EventType.ON_AFTER_DAMAGE)
			{
				if (damageSource.damage.damageType == EB_DamageType.NONE || damageSource.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE || damageSource.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
				{
					if (damageSource.damage.damage > 0)
					{
						AttachBuffToTargets(target, null, null);
						Triggered();
					}
				}
			}
			// Heals reach this check only when their source is CARD, since it sits inside the
			// source test; they fire whatever the amount.
			if (buffInfo.Event == EventType.ON_AFTER_HEAL)
			{
				if (damageSource.damage.damageType == EB_DamageType.HEAL)
				{
					AttachBuffToTargets(target, null, null);
					Triggered();
				}
			}
		}
	}
}
