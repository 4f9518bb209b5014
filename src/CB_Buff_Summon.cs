/*
 * Spawns summoned units when attached. For each entry in the parsed Units list it picks points
 * around a center, caps how many of that unit id the team may have, and spawns the units hidden. A
 * queued coroutine then focuses the camera on each unit in turn and reveals it 0.2 s apart. The
 * buff detaches itself right after queuing that reveal.
 */
using System.Collections;
using System.Collections.Generic;
using IxriTro.Discription.Standard;
using UnityEngine;
using CMath;

public class CB_Buff_Summon : CB_Buff_General
{
	public class BuffData
	{
		public List<UnitData> Units;

		public CGridUnit Radius = new CGridUnit(-1f);

		public string RadiusGrade;

		public int MaxCount = 10;
	}

	public class UnitData
	{
		public int Level;

		public string Id;

		public int Count = 1;

		public CB_UnitView.BehaviourType Behaviour = CB_UnitView.BehaviourType.AI_BASIC;
	}

	public const string BuffClassName = "Summon";

	private List<CB_UnitView> unitviews = new List<CB_UnitView>();

	public override string GetBuffClassName()
	{
		return "Summon";
	}

	protected override void OnAttach()
	{
		BuffData buffData = CSON.FromCSON<BuffData>(this.buffData.m_param);
		CB_ActionNode cB_ActionNode = CSON.FromCSON<CB_ActionNode>(this.buffData.m_param);
		CGridUnit radius = buffData.Radius;
		// A radius grade overrides Radius, but a negative graded result falls back to Radius.
		if (!string.IsNullOrEmpty(buffData.RadiusGrade))
		{
			radius = CActionReader.CIRCLE_RADIUS_CONSTANT.GetRadiusByGrade(buffData.RadiusGrade);
		}
		if (radius.unit < 0f)
		{
			radius = buffData.Radius;
		}
		CGridVector cGridVector = cB_ActionNode.m_actionPosition;
		// Without an m_actionPosition key in the parameters, the caster's own position is the
		// center.
		if (!this.buffData.m_param.ContainsKey("m_actionPosition"))
		{
			cGridVector = base.unitObject.m_position;
		}
		CB_UnitObject[] activeTargetableUnits = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
		for (int i = 0; i < buffData.Units.Count; i++)
		{
			CB_Database_UnitData unitData = CDatabase.getUnitData(buffData.Units[i].Id);
			// num counts the active targetable units on the caster's team that already have this
			// unit id.
			int num = 0;
			for (int j = 0; j < activeTargetableUnits.Length; j++)
			{
				if (activeTargetableUnits[j].m_team == base.unitObject.m_team && activeTargetableUnits[j].unitData.m_id == buffData.Units[i].Id)
				{
					num++;
				}
			}
			CGridVector[] array = null;
			// A radius above zero makes every field point in range a candidate; otherwise the
			// center is the only candidate.
			array = ((!(radius.unit > 0f)) ? new CGridVector[1] { cGridVector } : CSingleton<CBS_Manager>.Instance.m_fieldMarker.GetAllPoints(cGridVector, unitData.m_radius, radius));
			if (array.Length <= 0)
			{
				continue;
			}
			// behaviourParam is taken from the i-th element of the raw Units array, so the parsed
			// list and the parameter array must keep the same order.
			CB_Manager.SpawnUnitParameter info = new CB_Manager.SpawnUnitParameter
			{
				unitId = buffData.Units[i].Id,
				position = CGridVector.zero,
				rotation = base.unitObject.m_rotation,
				team = base.unitObject.m_team,
				behaviour = buffData.Units[i].Behaviour,
				behaviourParam = this.buffData.m_param.GetArray("Units")[i].Object,
				level = buffData.Units[i].Level
			};
			// At most Count units, and at most MaxCount minus num: with MaxCount 10, eight already
			// present and Count 5, two spawn.
			for (int k = 0; k < buffData.Units[i].Count && k < buffData.MaxCount - num; k++)
			{
				// Up to 50 random picks per unit; if every pick collides, that unit is not
				// spawned. Collision is tested only with a positive radius and a blocking unit.
				for (int l = 0; l < 50; l++)
				{
					CGridVector cGridVector2 = array[Random.Range(0, array.Length)];
					if (!(radius.unit <= 0f) && unitData.m_block && CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(0, cGridVector2, unitData.m_radius.unit, true))
					{
						continue;
					}
					info.position = cGridVector2;
					int unitId = CSingleton<CB_Manager>.Instance.SpawnUnit(info);
					CB_UnitView unitView = CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(unitId).unitView;
					unitView.gameObject.SetActive(false);
					this.unitviews.Add(unitView);
					break;
				}
			}
		}
		base.OnAttach();
		CB_Coroutine_Utility.Next(WaitAnim());
		Detach();
	}

	private IEnumerator WaitAnim()
	{
		for (int i = 0; i < unitviews.Count; i++)
		{
			yield return CB_Coroutine.StartNewCoroutine(CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine(unitviews[i].transform.position));
			unitviews[i].gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
		}
	}
}
