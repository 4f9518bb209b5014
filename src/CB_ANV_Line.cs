/*
 * Previews a straight-line area action: a line shape placed at the action position and turned
 * toward the aim, a ring the size of the unit at its end position, and action and movement lines.
 * OnSetUp reads the area and line settings from the action's "Area" parameter. For each cursor
 * position, ControlInner clamps and snaps the target and writes start, end, action position and
 * direction into the output node while placing the visuals. InitControl reuses ControlInner to
 * probe every targetable unit, and SetViewInner redraws a finished node.
 */
using UnityEngine;
using System.Collections.Generic;
using IxriTro.Discription.Standard;
using CMath;

public class CB_ANV_Line : CB_ANV_General
{
	[SerializeField]
	private CGeo2D_Line m_line;
	[SerializeField]
	private CGeo2D_Cricle m_innerCircle;
	[SerializeField]
	private CB_ANVComponent_ActionLine m_actionLine;
	[SerializeField]
	private CB_ANVComponent_MovementLine m_movementLine;

	/// <summary>
	/// Both are replaced on each OnSetUp; ControlInner may store the unit's MoveDistance into
	/// areaInfo.moveDistance when it is zero.
	/// </summary>
	private CAreaInfo areaInfo;
	private CLineInfo lineInfo;

	/// <summary>
	/// A negative value marks it as not yet computed; ControlInner fills it in on first use from
	/// the unit passed then and keeps it until the next OnSetUp.
	/// </summary>
	private float MaxDistance = -1;

	public override void OnSetUp()
	{
		this.MaxDistance = -1;

		this.areaInfo = new CAreaInfo();
		this.lineInfo = new CLineInfo();

		if (this.actionInfo.m_param.ContainsKey("Area"))
		{
			CSON cSONArea = this.actionInfo.m_param.GetObject("Area");
			areaInfo = CActionReader.ReadAreaInfo(cSONArea);
			CActionReader.ReadLineInfo(ref lineInfo, cSONArea);
		}

		// The line shape gets twice the width and the full length; without a positive length and
		// width it is hidden.
		if (lineInfo.length.unit > 0 && lineInfo.width.unit > 0)
		{
			m_line.Init(lineInfo.width.unityUnit * 2,
					lineInfo.length.unityUnit,
					0.2f, 0.2f,
					Color.white);
		}
		else
		{
			m_line.gameObject.SetActive(false);
		}

		// The action line is shown only when the max action distance for a zero radius is
		// zero or positive.
		this.m_actionLine.gameObject.SetActive(areaInfo.GetMaxActionDistance(CGridUnit.zero).unit >= 0);
		this.m_movementLine.gameObject.SetActive(areaInfo.movable);
		this.m_innerCircle.gameObject.SetActive(areaInfo.movable);
	}

	/// <summary>
	/// Only the inner circle's colour field changes: white when the spot is usable and red
	/// otherwise.
	/// </summary>
	public override void SetLocationAvailable(bool available)
	{
		if (available)
		{
			this.m_innerCircle.m_color = Color.white;
		}
		else
		{
			this.m_innerCircle.m_color = Color.red;
		}
	}

	protected override void ControlInner(Vector3 origin, Vector3 target, CB_UnitObject unit, CB_ActionNode output_actionNode)
	{
		// The inner circle is rebuilt only when its radius differs from the unit's, so repeated
		// calls for the same unit skip the rebuild.
		if (this.m_innerCircle.m_radius != unit.m_radius.unityUnit)
		{
			this.m_innerCircle.Init(unit.m_radius.unityUnit, -0.2f, 1, Color.white);
		}

		if (MaxDistance < 0)
		{
			if (areaInfo.movable)
			{
				if (areaInfo.moveDistance.unit == 0)
				{
					areaInfo.moveDistance = unit.GetStatus("MoveDistance").GridUnit;
				}
				MaxDistance = areaInfo.moveDistance.unityUnit;
			}
			else
			{
				MaxDistance = this.areaInfo.GetMaxActionDistance(unit.m_radius).unityUnit;
			}
		}
		Vector3 dir = Vector3.Normalize(target - origin);

		Vector3 tempTarget = target;
		// Unlike the circle view, no margin is added: with MaxDistance 6, a cursor 10 units out is
		// pulled to 6 units along the same direction and then snapped with NearestGrid.
		if (Vector3.Distance(origin, tempTarget) > MaxDistance)
		{
			tempTarget = origin + dir * MaxDistance;
		}

		tempTarget = CGridVector.NearestGrid(origin.ToGridVector(), tempTarget.ToGridVector()).ToVector3();
		// dir remains the direction to the raw cursor, not to the snapped point.
		dir = Vector3.Normalize(target - origin);

		// -57.295776 is -180/π, so the yaw is 90° minus the aim angle measured from +x; aiming
		// along +z gives 0 and aiming along +x gives 90, turning the shape to face the aim.
		this.m_line.transform.eulerAngles = new Vector3(0, -57.295776f * Mathf.Atan2(dir.z, dir.x) + 90f, 0);


		// A movable action with zero action distance moves the unit to the snapped point and acts
		// there, leaving the action line as it was.
		if (areaInfo.movable )
		{
			if (areaInfo.GetMaxActionDistance(unit.m_radius).unit == 0)
			{
				this.m_movementLine.Set(origin, tempTarget);
				output_actionNode.m_posUnitStart = origin.ToGridVector();
				output_actionNode.m_posUnitEnd= tempTarget.ToGridVector();
				output_actionNode.m_actionPosition = tempTarget.ToGridVector();
				output_actionNode.m_direction = dir.ToGridVector();
				m_line.transform.position = tempTarget;
				this.m_innerCircle.transform.position = tempTarget;
				return;
			}
		}


		if (areaInfo.movable)
		{
			// With a nonzero action distance the action lands that far beyond the end of the move:
			// origin (0,0,0), end (6,0,0) and distance 2 put the action position and the line
			// shape at (8,0,0), with the inner circle at the end.
			if (areaInfo.GetMaxActionDistance(unit.m_radius).unit != 0)
			{
				this.m_movementLine.Set(origin, tempTarget);
				output_actionNode.m_posUnitStart = origin.ToGridVector();
				output_actionNode.m_posUnitEnd = tempTarget.ToGridVector();
				Vector3 tempAPos = tempTarget + Vector3.Normalize(tempTarget - origin) * (this.areaInfo.GetMaxActionDistance(unit.m_radius).unityUnit);
				this.m_actionLine.Set(tempTarget,tempAPos);
				output_actionNode.m_actionPosition = tempAPos.ToGridVector();
				output_actionNode.m_direction = Vector3.Normalize(tempAPos - tempTarget).ToGridVector();
				this.m_line.transform.position = tempAPos;
				this.m_innerCircle.transform.position = tempTarget;
				return;
			}
		}

		// A fixed action keeps the unit at origin and acts at the snapped point, where both the
		// line shape and the inner circle are placed.
		this.m_actionLine.Set(origin, tempTarget);
		output_actionNode.m_posUnitStart = origin.ToGridVector();
		output_actionNode.m_posUnitEnd = origin.ToGridVector();
		output_actionNode.m_actionPosition = tempTarget.ToGridVector();
		output_actionNode.m_direction = dir.ToGridVector();
		m_line.transform.position = tempTarget;
		this.m_innerCircle.transform.position = tempTarget;
	}

	/// <summary>
	/// As in the circle view, every targetable unit is dimmed first, then a probe aimed at each one
	/// raises the units it would hit to Selectable. ControlInner lays out each probe as if the
	/// cursor were on that unit; the ControlInner call that follows redraws the view.
	/// </summary>
	protected override void InitControl(Vector3 origin, Vector3 target, CB_UnitObject unit, CB_ActionNode output_actionNode)
	{
		CB_UnitObject[] units = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
		for (int i = 0; i < units.Length; i++)
		{
			units[i].unitView.SetColor(CB_UnitView.EUnitColorMode.InActive);
		}
		CB_ActionNode tempNode = output_actionNode.Clone();
		for (int k = 0; k < units.Length; k++)
		{
			// The reused clone's target ids are cleared so that one probe's targets do not carry
			// into the next.
			tempNode.m_TargetUnitIds.Clear();
			this.ControlInner(origin, units[k].m_position.ToVector3(), unit, tempNode);
			if (tempNode.actionContainer.m_actionData.m_action.Valid(unit, tempNode))
			{
				List<CB_UnitObject> targets = tempNode.actionContainer.m_actionData.m_action.GetTarget(unit, tempNode);
				for (int j = 0; j < targets.Count; j++)
				{
					targets[j].unitView.SetColor(CB_UnitView.EUnitColorMode.Selectable);
				}
			}
		}
	}

	protected override void InitView(CB_UnitObject unit, CB_ActionNode actionNode)
	{
		// Sizes the inner circle to the unit so that ControlInner's radius check finds it already
		// matching.
		this.m_innerCircle.Init(unit.m_radius.unityUnit, -0.2f, 1, Color.white);
	}

	/// <summary>
	/// Draws a given node the way ControlInner lays it out: the move from start to end, the action
	/// line from end to the action position, and the line area at the action position facing the
	/// node's direction.
	/// </summary>
	protected override void SetViewInner(CB_UnitObject unit, CB_ActionNode actionNode, bool showControl)
	{
		Vector3 dir = actionNode.m_direction.ToVector3();
		this.m_line.transform.eulerAngles = new Vector3(0, -57.295776f * Mathf.Atan2(dir.z, dir.x) + 90f, 0);
		this.m_line.transform.position = actionNode.m_actionPosition.ToVector3();
		this.m_innerCircle.transform.position = actionNode.m_posUnitEnd.ToVector3();

		if (areaInfo.movable)
		{
			this.m_movementLine.Set(actionNode.m_posUnitStart.ToVector3(), actionNode.m_posUnitEnd.ToVector3());
		}
		// The action line is skipped only for a movable action with zero action distance, matching
		// ControlInner.
		if (!areaInfo.movable || areaInfo.GetMaxActionDistance(unit.m_radius).unit != 0)
		{
			this.m_actionLine.Set(actionNode.m_posUnitEnd.ToVector3(), actionNode.m_actionPosition.ToVector3());
		}
	}
}
