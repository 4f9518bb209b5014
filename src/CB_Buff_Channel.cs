/*
 * Buff that holds an action for one turn. On attach it looks up the action by ActionId, sets its
 * area's ActionTime to DELAY, and queues a step that shows the action's node view with a helper.
 * At the owner's next turn start it detaches, removes the view and runs the action from the unit's
 * current position. The detached flag stops a queued Anim from creating a view once the buff is
 * gone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CB_Buff_Channel : CB_Buff_General
{
	public const string BuffClassName = "Channel";
	public enum EChannelFollowType : int{None = 0, UnitPosition = 1,}
	public override string GetBuffClassName() { return BuffClassName; }
	
	private BuffInfo buffInfo;
	private CB_ActionNode actionNode;
	
	protected override void OnAttach()
	{
		this.buffInfo = CSON.FromCSON<BuffInfo>(this.buffData.m_param);
		
		this.actionNode = CSON.FromCSON<CB_ActionNode>(this.buffData.m_param);

		var actionData = CB_Database_Action.Get()[this.buffInfo.ActionId];

		if(actionData != null)
		{
			var action = CB_Action.Get(actionData);
			action.actionData.m_param["Area"].Object["ActionTime"].String = "DELAY";
			CB_Coroutine_Utility.Next(this.Anim(action));
		}
		// base.OnAttach runs after the buff info and action node have been parsed.
		base.OnAttach();
	}
	
	private CB_ActionNodeView anv;
	private bool detached;
	private IEnumerator Anim(CB_Action action)
	{
		// The buff may have been detached before this queued step runs.
		if (detached)
		{
			yield break;
		}
		anv = action.CreateActionNodeView();

		anv.SetView(this.UnitAfter, actionNode, false);
		anv.SetLocationAvailable(true);
		
		CB_Buff_Channel_Helper helper = anv.gameObject.AddComponent<CB_Buff_Channel_Helper>();
		
		helper.Setup(unitObject, actionNode, anv, buffInfo.Follow);
		yield break;
	}
	
	protected override IEnumerator OnSelfTurnStart()
	{
		yield return CB_Coroutine.StartNewCoroutine(base.OnSelfTurnStart());
		// Detach runs first, so OnDetach destroys the view and sets detached before the action is
		// performed.
		Detach();
		
		var da =  CDatabase.getActionData(buffInfo.ActionId);
		if(da != null)
		{
			if(anv != null)
			{
				GameObject.Destroy(anv.gameObject);
			}
			anv = null;
			
			actionNode.actionContainer.m_actionData = da;

			if(buffInfo.Follow == EChannelFollowType.UnitPosition)
			{
				// Follow mode shifts the aimed position by how far the unit moved since the cast.
				// Example: start (0,0,0), aim (2,0,0), unit now at (1,0,1) gives (3,0,1).
				actionNode.m_actionPosition = actionNode.m_actionPosition - actionNode.m_posUnitStart + this.unitObject.m_position; //手畫的位置做位移修正 
			}
			// Both endpoints are set to the unit's current position, so the action runs from where
			// the unit stands now.
			actionNode.m_posUnitStart = this.unitObject.m_position;
			actionNode.m_posUnitEnd = this.unitObject.m_position;
			
			yield return CB_Coroutine.StartNewCoroutine(da.m_action.Action(unitObject, actionNode));

		}
		unitObject.unitView.UpdateHud();
	}
	
	protected override void OnDetach()
	{
		// Set before the view is destroyed, so an Anim step still queued exits without building a
		// new one.
		detached = true;
		if(anv != null)
		{
			GameObject.Destroy(anv.gameObject);
		}

		anv = null;
		
		base.OnDetach();
	}
	
	public override CB_Buff.CIcon GetIcon()
	{
		return null;
	}

	public class BuffInfo
	{
		[CSONSerialization("ActionId")]
		public string ActionId;
		
		[CSONSerialization("Follow")]
		public EChannelFollowType Follow;
	}
}
