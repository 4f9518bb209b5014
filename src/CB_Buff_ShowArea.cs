/*
 * Shows the area of a configured action around its unit while the buff lasts. OnAttach builds an
 * action node at the unit's position for ActionId, marks the action's Area ActionTime as DELAY and
 * queues Anim, which creates the node view and adds a channel helper that follows the unit.
 * OnDetach destroys that view and clears actionNode, which the check at the top of Anim reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class CB_Buff_ShowArea : CB_Buff_General
{
	private BuffInfo buffInfo;
	
	private CB_ActionNode actionNode;
	private CB_ActionNodeView anv;
	
	public const string BuffClassName = "ShowArea";
	public override string GetBuffClassName()
	{
		return BuffClassName;
	}

	protected override void OnAttach()
	{
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		CB_ActionData actionData = CB_Database_Action.Get()[buffInfo.ActionId];
		// When no action data is found for ActionId, no node or view is made and only
		// base.OnAttach runs.
		if (actionData != null)
		{
			actionNode = CB_ActionNode.Build(actionData, unitObject);
			actionNode.actionContainer.m_ownerTeam = unitObject.m_team;
			actionNode.m_posUnitStart = unitObject.m_position;
			actionNode.m_posUnitEnd = unitObject.m_position;
			actionNode.m_actionPosition = unitObject.m_position;
			CB_Action action = CB_Action.Get(actionData);
			action.actionData.m_param["Area"].Object["ActionTime"].String = "DELAY";
			CB_Coroutine_Utility.Next(Anim(action));
		}
		base.OnAttach();
	}
	private IEnumerator Anim(CB_Action action)
	{
		// The buff may have been detached before this queued step runs.
		if (actionNode == null)
		{
			yield break;
		}
		anv = action.CreateActionNodeView();
		anv.SetView(UnitAfter, actionNode, false);
		anv.SetLocationAvailable(true);
		var channel = anv.gameObject.AddComponent<CB_Buff_Channel_Helper>();
		channel.Setup(unitObject, actionNode, anv, CB_Buff_Channel.EChannelFollowType.UnitPosition);
		yield break;
	}
	protected override void OnDetach()
	{
		if (anv != null)
		{
			// anv is still null if Anim has not run yet, so nothing is destroyed then.
			GameObject.Destroy(anv.gameObject);
		}
		anv = null;
		actionNode = null;
		base.OnDetach();
	}
	public override CIcon GetIcon()
	{
		return null;
	}
	
	public class BuffInfo
	{
		public string ActionId;
	}

	public enum EChannelFollowType
	{
		None,
		UnitPosition,
	}
}
