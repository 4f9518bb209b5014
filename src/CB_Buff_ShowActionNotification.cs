/*
 * Shows an action notification while its owner acts and hides it afterwards. OnAttach reads
 * Category and a serialized action node from the same params, then queues WaitShow with the
 * action's SP, channel flag and localized name. The owner's next finished action queues the hide
 * and detaches the buff; WaitShow sets id and timeshow, which WaitHide reads.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class CB_Buff_ShowActionNotification : CB_Buff_General
{
	private BuffInfo buffInfo;
	
	public override string GetBuffClassName()
	{
		return "ShowActionNotification";
	}

	protected override void OnAttach()
	{
		base.OnAttach();
		buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		CB_ActionNode node = CSON.FromCSON<CB_ActionNode>(buffData.m_param);
		string actionName = CLocalizationManager.GetString(buffInfo.Category, node.actionContainer.m_actionData.m_desc.m_id, "Name");
		CB_Coroutine_Utility.Next(WaitShow(node.actionContainer.m_actionData.m_SP, node.actionContainer.m_actionData.m_bakedData.m_channel, actionName));
	}
	
	public class BuffInfo
	{
		public string Category;
	}


	private int id = -1;
	private float timeshow = -1;

	protected override IEnumerator OnAfterSelfAction(CB_ActionNode actionNode)
	{
		yield return CB_Coroutine.StartNewCoroutine(base.OnAfterSelfAction(actionNode));
		CB_Coroutine_Utility.Next(WaitWaitHide());
		Detach();
	}

	private IEnumerator WaitShow(int sp, bool delay, string text)
	{
		timeshow = Time.timeSinceLevelLoad;
		// A channelled action gets the Delay color, any other the Normal color.
		if (delay)
		{
			id = CSingleton<CBUI_Manager>.Instance.reference.ActionNotification.Show(sp, CB_CostView.ColorType.Delay, text);
		}
		else
		{
			id = CSingleton<CBUI_Manager>.Instance.reference.ActionNotification.Show(sp, CB_CostView.ColorType.Normal, text);
		}
		yield break;
	}

	private IEnumerator WaitWaitHide()
	{
		// Finishes at once, so the queued step does not itself hold the two-second wait.
		CB_Coroutine.StartNewCoroutine(WaitHide());
		yield break;
	}

	private IEnumerator WaitHide()
	{
		// Hides no earlier than two seconds after the show: shown at 10 s with the action ending
		// at 10.5 s, it hides at 12 s.
		while (Time.timeSinceLevelLoad - timeshow < 2f)
		{
			yield return 0;
		}
		// Skips the hide when a later Show has given the notification another Id.
		if (CSingleton<CBUI_Manager>.Instance.reference.ActionNotification.Id == id)
		{
			CSingleton<CBUI_Manager>.Instance.reference.ActionNotification.Hide();
		}
	}
}
