/*
 * Pushes the holder along a direction when attached. It derives the direction from the action node
 * and steps one grid unit at a time until a collision. It then moves the unit's logical position
 * there, queues an iTween move of its view and detaches.
 */
using System.Collections;
using System.Collections.Generic;
using IxriTro.Discription.Standard;
using UnityEngine;
using CMath;

public class CB_Buff_TeleportOnDamage : CB_Buff
{
	public enum EKnockBackType
	{
		DIRECTIONAL = 0,
		RADIAL = 1
	}

	public class BuffInfo
	{
		[CSONSerialization("KnockBackType")]
		public EKnockBackType KnockBackType;

		[CSONSerialization("Distance")]
		public CGridUnit Distance;
	}

	public const string BuffClassName = "TeleportOnDamage";

	public override string GetBuffClassName()
	{
		return "TeleportOnDamage";
	}

	protected override void OnAttach()
	{
		BuffInfo buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);
		CB_ActionNode cB_ActionNode = CSON.FromCSON<CB_ActionNode>(buffData.m_param);
		CGridVector cGridVector = unitObject.m_position;
		CGridVector m_posUnitStart = cB_ActionNode.m_posUnitStart;
		CGridVector m_direction = cB_ActionNode.m_direction;
		// A zero direction falls back to the line from the action's start position to its action
		// position.
		if (m_direction == CGridVector.zero)
		{
			m_direction = cB_ActionNode.m_actionPosition - cB_ActionNode.m_posUnitStart;
		}
		m_direction.Normalize();
		// RADIAL pushes away from the action position; if the holder sits exactly there, the
		// start-to-action line is used instead.
		if (buffInfo.KnockBackType == EKnockBackType.RADIAL)
		{
			cGridVector = cB_ActionNode.m_actionPosition;
			m_direction = unitObject.m_position - cB_ActionNode.m_actionPosition;
			if (m_direction == CGridVector.zero)
			{
				m_direction = cB_ActionNode.m_actionPosition - cB_ActionNode.m_posUnitStart;
			}
			m_direction.Normalize();
		}
		// Steps 1 to Distance; on a collision the previous step is kept. With Distance 3 and a
		// collision at step 2 the unit ends at step 1, and a collision at step 1 leaves it at its
		// nearest grid point.
		for (int i = 1; i <= buffInfo.Distance.unit; i++)
		{
			cGridVector = CGridVector.NearestGrid(m_posUnitStart, unitObject.m_position + m_direction * i);
			if (CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(unitObject.m_id, cGridVector, unitObject.m_radius.unit))
			{
				cGridVector = CGridVector.NearestGrid(m_posUnitStart, unitObject.m_position + m_direction * (i - 1));
				break;
			}
		}
		// This loop runs only for a Distance of -1 or less, stepping backwards with the same stop
		// rule.
		for (int j = -1; j >= buffInfo.Distance.unit; j--)
		{
			cGridVector = CGridVector.NearestGrid(m_posUnitStart, unitObject.m_position + m_direction * j);
			if (CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(unitObject.m_id, cGridVector, unitObject.m_radius.unit))
			{
				cGridVector = CGridVector.NearestGrid(m_posUnitStart, unitObject.m_position + m_direction * (j + 1));
				break;
			}
		}
		unitObject.m_position = cGridVector;
		CB_Coroutine_Utility.Next(Animate(unitObject.m_id, unitObject.m_position.ToVector3()));
		Detach();
	}

	private IEnumerator Animate(int unitid, Vector3 pos)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["position"] = pos;
		hashtable["delay"] = 0.05f;
		hashtable["time"] = 0.3f;
		hashtable["easetype"] = "easeOutQuad";
		iTween.MoveTo(CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(unitid).unitView.gameObject, hashtable);
		unitObject.unitView.UpdateHud();
		yield return new WaitForSeconds(0.35f);
	}
}
