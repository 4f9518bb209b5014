/*
 * Turns its unit around by adding 180 to its rotation degree, queues a hop-and-spin animation and
 * detaches in the same call. The animation looks up the view by unit id when the queued step runs.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class CB_Buff_Rotate : CB_Buff
{
	public const string BuffClassName = "Rotate";
	public override string GetBuffClassName()
	{
		return BuffClassName;
	}

	protected override void OnAttach()
	{
		BuffInfo buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		// No wraparound here: a degree of 270 becomes 450.
		unitObject.m_rotation.degree = unitObject.m_rotation.degree + 180;
		CB_Coroutine_Utility.Next(Animate(unitObject.m_id));
		Detach();
	}
	private IEnumerator Animate(int unitid)
	{
		CB_UnitView unitView = CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(unitid).unitView;
		var Opos = unitView.transform.position;
		Hashtable ht = new Hashtable();
		// Hop: rise 0.5 units from 0.05 s to 0.35 s, then fall back to the saved position from
		// 0.35 s to 0.65 s.
		ht["position"] = unitView.transform.position + new Vector3(0, 0.5f, 0);
		ht["delay"] = 0.05f;
		ht["time"] = 0.3f;
		ht["easetype"] = "easeOutQuad";
		iTween.MoveTo(unitView.gameObject, ht);
		Hashtable ht2 = new Hashtable();
		ht2["position"] = Opos;
		ht2["delay"] = 0.35f;
		ht2["time"] = 0.3f;
		ht2["easetype"] = "easeInQuad";
		iTween.MoveTo(unitView.gameObject, ht2);
		// iTween RotateBy counts in full turns, so 1.5 means 540 degrees over one second.
		iTween.RotateBy(unitView.gameObject, new Vector3(0f, 1.5f, 0f), 1f);
		// The HUD updates at 0.65 s, when the hop ends, while the spin is still running.
		yield return new WaitForSeconds(1f - 0.35f);
		unitObject.unitView.UpdateHud();
	}
	public class BuffInfo
	{
	}
}
