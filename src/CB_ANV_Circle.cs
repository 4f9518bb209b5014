/*
 * Previews a circle-area action for the unit being controlled: range rings, a snapped target
 * point, movement and action lines, a copy of the unit's model, and tinting of units the action
 * could hit. OnSetUp reads the circle settings from the action's "Area" parameter and picks which
 * parts are shown. InitControl then derives MaxDistance and MinDistance and marks reachable
 * targets. ControlInner uses those bounds on each cursor position to find a node the action
 * accepts. SetViewInner places the parts from a node's start, end and action position, LateUpdate
 * eases the unit circle and grows the rings, and SetLocationAvailable swaps each part between its
 * normal and error variant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxriTro.Discription.Standard;
using UnityEngine;
using CMath;

public class CB_ANV_Circle : CB_ANV_General
{
	[Sirenix.OdinInspector.FoldoutGroup("ActionArea")]
	public GameObject m_ActionArea;
	[Sirenix.OdinInspector.FoldoutGroup("ActionArea")]
	public CB_ANVComponent_CircleActionArea m_ActionAreaCircleNormal;
	[Sirenix.OdinInspector.FoldoutGroup("ActionArea")]
	public CB_ANVComponent_CircleActionArea m_ActionAreaCircleError;
	[Sirenix.OdinInspector.FoldoutGroup("MovementLine")]
	public GameObject m_MovementLine;
	[Sirenix.OdinInspector.FoldoutGroup("MovementLine")]
	public CB_ANVComponent_MovementArrowSet m_movementLineNormal;
	[Sirenix.OdinInspector.FoldoutGroup("MovementLine")]
	public CB_ANVComponent_MovementArrowSet m_movementLineError;
	[Sirenix.OdinInspector.FoldoutGroup("UnitCircle")]
	public GameObject m_UnitCircle;
	[Sirenix.OdinInspector.FoldoutGroup("UnitCircle")]
	public CBFI_HUD_Circle m_unitCircleNormal;
	[Sirenix.OdinInspector.FoldoutGroup("UnitCircle")]
	public CBFI_HUD_Circle m_unitCircleError;
	[Sirenix.OdinInspector.FoldoutGroup("ActionLine")]
	public GameObject m_ActionLine;
	[Sirenix.OdinInspector.FoldoutGroup("ActionLine")]
	public CB_ANVComponent_ActionLineSet m_actionLineNormal;
	[Sirenix.OdinInspector.FoldoutGroup("ActionLine")]
	public CB_ANVComponent_ActionLineSet m_actionLineError;

	/// <summary>
	/// Rings around the origin at MaxDistance and MinDistance; OnSetUp sets their scale to zero and
	/// LateUpdate grows it back to one.
	/// </summary>
	public CGeo2D_Cricle m_MaxCircle;
	public CGeo2D_Cricle m_MinCircle;

	public CB_ANVComponent_CastLine m_castLine;

	/// <summary>
	/// Replaced on every OnSetUp; InitControl may fill in its moveDistance from the unit's status,
	/// and that value then persists until the next OnSetUp.
	/// </summary>
	private CCircleInfo circleInfo;

	/// <summary>
	/// Both hold -1 grid units until InitControl sets them, so ControlInner and SetField need
	/// InitControl to have run first.
	/// </summary>
	private CGridUnit MaxDistance = new CGridUnit(-1);
	private CGridUnit MinDistance = new CGridUnit(-1);

	public Material unitIllustion;
	public Material unitIllustionError;
	/// <summary>
	/// Renderers of the unit copy made by AddUnitIllusion, kept so SetLocationAvailable can swap
	/// their material between unitIllustion and unitIllustionError.
	/// </summary>
	private List<Renderer> m_unitIllusionMR = new List<Renderer>();

	/// <summary>
	/// Only the first entry is used, by SetField, to draw the traced field outline.
	/// </summary>
	public List<LineRenderer> lines = new List<LineRenderer>();

	public override void OnSetUp()
	{
		// Zero scale lets LateUpdate grow the rings in from nothing each time the view is set up.
		this.m_MaxCircle.transform.localScale = Vector3.zero;
		this.m_MinCircle.transform.localScale = Vector3.zero;

		MaxDistance = new CGridUnit(-1);
		MinDistance = new CGridUnit(-1);

		circleInfo = new CCircleInfo();

		// Without an "Area" entry the default CCircleInfo stays in place.
		if (this.actionInfo.m_param.ContainsKey("Area"))
		{
			CSON cSONArea = this.actionInfo.m_param.GetObject("Area");
			circleInfo = CActionReader.ReadCircleInfo(cSONArea);
		}

		// A positive radius sizes both action-area variants to it; zero or less hides the area.
		if (circleInfo.GetRadius().unit>0)
		{
			m_ActionAreaCircleNormal.SetSize(circleInfo.GetRadius().unityUnit);
			m_ActionAreaCircleError.SetSize(circleInfo.GetRadius().unityUnit);
			m_ActionArea.SetActive(true);
		}
		else
		{
			m_ActionArea.SetActive(false);
		}
		// Movable actions show the path and the unit circle, while fixed ones show the action and
		// cast lines instead; SetViewInner adjusts the action and cast lines again for each node.
		m_MovementLine.gameObject.SetActive(circleInfo.movable);
		m_ActionLine.gameObject.SetActive(!circleInfo.movable);
		this.m_castLine.gameObject.SetActive(!circleInfo.movable);
		m_UnitCircle.gameObject.SetActive(circleInfo.movable);
	}
	
	public override void SetLocationAvailable(bool available)
	{
		// Each visual has a normal and an error variant, and exactly one of each pair is left
		// active; the unit copy's renderers are repainted with the matching material.
		if (available)
		{
			m_ActionAreaCircleNormal.gameObject.SetActive(true);
			m_ActionAreaCircleError.gameObject.SetActive(false);

			m_unitCircleNormal.gameObject.SetActive(true);
			m_unitCircleError.gameObject.SetActive(false);

				for (int i = 0; i < m_unitIllusionMR.Count; i++)
				{
					// The Unity null check also skips renderers that have been destroyed.
					if (m_unitIllusionMR[i] != null)
					{
						C4IllusionShadowMeshUtil.changeRendererMaterialListToTargetMat(m_unitIllusionMR[i], unitIllustion);
					}
				}


		m_movementLineNormal.gameObject.SetActive(true);
			m_movementLineError.gameObject.SetActive(false);

			m_actionLineNormal.gameObject.SetActive(true);
			m_actionLineError.gameObject.SetActive(false);
		}
		else
		{
			m_ActionAreaCircleNormal.gameObject.SetActive(false);
			m_ActionAreaCircleError.gameObject.SetActive(true);

			m_unitCircleNormal.gameObject.SetActive(false);
			m_unitCircleError.gameObject.SetActive(true);

			for (int i = 0; i < m_unitIllusionMR.Count; i++)
			{
				if (m_unitIllusionMR[i] != null)
				{
					C4IllusionShadowMeshUtil.changeRendererMaterialListToTargetMat(m_unitIllusionMR[i], unitIllustionError);
				}
			}

			m_movementLineNormal.gameObject.SetActive(false);
			m_movementLineError.gameObject.SetActive(true);

			m_actionLineNormal.gameObject.SetActive(false);
			m_actionLineError.gameObject.SetActive(true);
		}
	}

	protected override void InitControl(Vector3 origin, Vector3 target, CB_UnitObject unit, CB_ActionNode output_actionNode)
	{

		// Both unit-circle variants are sized to the controlled unit's radius.
		m_unitCircleNormal.SetSize(unit.m_radius.unityUnit);
		m_unitCircleError.SetSize(unit.m_radius.unityUnit);

		if (circleInfo.movable)
		{
		// A moveDistance of zero means the area gives none, so the unit's own MoveDistance status
		// is used and stored back into circleInfo.
		if (circleInfo.moveDistance.unit == 0)
			{
				circleInfo.moveDistance = unit.GetStatus("MoveDistance").GridUnit;
			}
			MaxDistance = circleInfo.moveDistance;
			MinDistance = CGridUnit.zero;
		}
		else
		{
			// A fixed action's reach is the band between its min and max action distance, both of
			// which depend on the unit's radius.
			MaxDistance = circleInfo.GetMaxActionDistance(unit.m_radius);
			MinDistance = circleInfo.GetMinActionDistance(unit.m_radius);
		}

		m_MaxCircle.Init(MaxDistance.unityUnit, MaxDistance.unityUnit / 2, 1, m_MaxCircle.m_color);
		m_MaxCircle.transform.position = origin;
		m_MinCircle.Init(MinDistance.unityUnit, -MinDistance.unityUnit / 2, 1, m_MinCircle.m_color);
		m_MinCircle.transform.position = origin;

		// Every targetable unit is dimmed first; the probes below then raise the ones the action
		// could hit to Selectable, so a unit stays dimmed unless at least one probe reaches it.
		CB_UnitObject[] units = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
		for (int i = 0; i < units.Length; i++)
		{
			units[i].unitView.SetColor(CB_UnitView.EUnitColorMode.InActive);
		}
		// One clone is reused for every probe; its target ids are cleared and its positions
		// rewritten each time so that no earlier probe carries into the next.
		CB_ActionNode tempNode = output_actionNode.Clone();
		for (int k = 0; k < units.Length; k++)
		{
			tempNode.m_TargetUnitIds.Clear();
			tempNode.m_posUnitStart = origin.ToGridVector();

			if (!circleInfo.movable)
			{
				// A unit inside MaxDistance is aimed at directly, and one farther away is replaced
				// by its direction scaled to MaxDistance and passed through NearestGrid. With
				// MaxDistance 5, a unit 3 units away is used as is, while one 8 units away becomes
				// the point NearestGrid gives for 5 units out.
				CGridVector dir = (units[k].m_position-origin.ToGridVector());
				if (dir.magnitude < (MaxDistance))
				{
					tempNode.m_actionPosition = units[k].m_position;
				}
				else
				{
					tempNode.m_actionPosition = origin.ToGridVector() + CGridVector.NearestGrid(origin.ToGridVector(), dir.normalized * MaxDistance);
				}
				// The fixed case keeps the unit at origin.
				tempNode.m_posUnitEnd = origin.ToGridVector();
			}
			else
			{
				CGridVector dir = (units[k].m_position - origin.ToGridVector());
				if (dir.magnitude < (MaxDistance))
				{
					tempNode.m_actionPosition = units[k].m_position;
				}
				else
				{
					tempNode.m_actionPosition = origin.ToGridVector() + CGridVector.NearestGrid(origin.ToGridVector(), dir.normalized * MaxDistance);
				}
				// A movable probe both moves to and acts at the same point.
				tempNode.m_posUnitEnd = tempNode.m_actionPosition;
			}

			if (tempNode.actionContainer.m_actionData.m_action.Valid(unit, tempNode))
			{
				List<CB_UnitObject> targets = tempNode.actionContainer.m_actionData.m_action.GetTarget(unit, tempNode);
				for (int j = 0; j < targets.Count; j++)
				{
					targets[j].unitView.SetColor(CB_UnitView.EUnitColorMode.Selectable);
				}
			}
		}
		if (circleInfo.movable)
		{
			// The acting unit is reset to no tint unless one of the probes marked it Selectable.
			if (unit.unitView.GetColorMode() != CB_UnitView.EUnitColorMode.Selectable)
			{
				unit.unitView.SetColor(CB_UnitView.EUnitColorMode.None);
			}
		}

		CGridUnit areaRadius;
		if (this.circleInfo.GetRadius().unit>0)
		{
			areaRadius = this.circleInfo.GetRadius();
		}
		else
		{
			areaRadius = CGridUnit.zero;
		}

		// For fixed actions the scene is tinted grey after 0.3 s over a disc of MaxDistance plus
		// the area radius, the farthest any edge of the area can reach; with MaxDistance 5 and
		// radius 2 the tint radius is 7.
		if (!circleInfo.movable)
		{
			StartCoroutine(WaitColorChange(0.3f, CGridVector.From(origin), (MaxDistance + areaRadius)));
			
		}
	}

	/// <summary>
	/// Waits in scaled time, since WaitForSeconds follows the time scale, and then applies the tint
	/// once.
	/// </summary>
	IEnumerator WaitColorChange(float time, CGridVector pos, CGridUnit radius)
	{
		yield return new WaitForSeconds(time);
		CSingleton<CBUI_Manager>.Instance.SetSceneTincArea(new Color(0.3f, 0.3f, 0.3f), pos, radius, CGridUnit.zero);
	}

	protected override void ControlInner(Vector3 origin, Vector3 target, CB_UnitObject unit, CB_ActionNode output_actionNode)
	{

		// The cursor is first clamped into the ring: beyond MaxDistance it is pulled in to 0.01
		// past it, and nearer than MinDistance it is pushed out to 0.01 past that. With
		// MaxDistance 5, a cursor 8 units out becomes 5.01. The min check runs second, so it wins
		// if the two disagree, and a cursor exactly on origin normalises to a zero vector and
		// stays at origin.
		Vector3 tempTargetPoint = target;
		if (Vector3.Distance(origin, tempTargetPoint)>MaxDistance.unityUnit)
		{
			tempTargetPoint = origin + Vector3.Normalize(tempTargetPoint - origin) * (MaxDistance.unityUnit + 0.01f);
		}
		if (Vector3.Distance(origin, tempTargetPoint) < MinDistance.unityUnit)
		{
			tempTargetPoint = origin + Vector3.Normalize(tempTargetPoint - origin) * (MinDistance.unityUnit + 0.01f);
		}

		// Candidates are tried in two passes: the first tries only the snapped grid point, and the
		// second tries a block of cells around it, nearest first. The first candidate the action
		// accepts becomes the output.
		CGridVector nGrid = CGridVector.NearestGrid(origin.ToGridVector(), tempTargetPoint.ToGridVector());
		int range = 12;
		int listCount = range * range;
		for (int jj = 0; jj < 2; jj++)
		{
			List<CGridVector> closePoints = new List<CGridVector>();
			if (jj == 0)
			{
				closePoints.Add(nGrid);
			}
			else
			{
				Dictionary<CGridVector, float> alldis = new Dictionary<CGridVector, float>();
				// i runs from 144 down to 0, giving an x offset of i/12-6 and a y offset of
				// i%12-6; so i=144 gives (6,-6), i=13 gives (-5,-5) and i=0 gives (-6,-6).
				for (int i = listCount; i >= 0; i--)
				{
					CGridVector tempPoint = nGrid + new CGridVector(i / range - range / 2, i % range - range / 2);
					closePoints.Add(tempPoint);
					alldis[tempPoint] = (nGrid - tempPoint).magnitude.unit;
				}
				// Sorting by distance from the snapped point makes the search try nearer cells
				// first.
				closePoints.Sort((a, b) => alldis[a].CompareTo(alldis[b]));
			}

			// The clone is rewritten for each candidate, so only the one that passes Valid is
			// copied into output_actionNode.
			CB_ActionNode tempNode = output_actionNode.Clone();
			for (int j = 0; j < closePoints.Count; j++)
			{
				CGridVector tempTarget = closePoints[j];
				Vector3 targetPoint = CGridVector.NearestGrid(origin.ToGridVector(), tempTarget).ToVector3();

				// There are three layouts. A movable action with zero action distance moves the
				// unit to the point and acts there. A movable one with a nonzero distance moves to
				// the point and acts that distance further along the same direction. A fixed one
				// keeps the unit at origin and acts at the point.
				if (circleInfo.movable && circleInfo.GetMaxActionDistance(unit.m_radius).unit == 0)
				{
					tempNode.m_posUnitStart = origin.ToGridVector();
					tempNode.m_posUnitEnd = targetPoint.ToGridVector();
					tempNode.m_actionPosition = targetPoint.ToGridVector();
					tempNode.m_direction = (Vector3.Normalize(targetPoint - origin)).ToGridVector();
				}
				else if (circleInfo.movable && circleInfo.GetMaxActionDistance(unit.m_radius).unit != 0)
				{
					tempNode.m_posUnitStart = origin.ToGridVector();
					tempNode.m_posUnitEnd = targetPoint.ToGridVector();
					// Example: origin (0,0,0), point (3,0,0) and action distance 2 give an action
					// position of (5,0,0).
					Vector3 tempAPos = targetPoint + Vector3.Normalize(targetPoint - origin) * (circleInfo.GetMaxActionDistance(unit.m_radius).unityUnit);
					tempNode.m_actionPosition = tempAPos.ToGridVector();
					tempNode.m_direction = (Vector3.Normalize(targetPoint - origin)).ToGridVector();
				}
				else
				{
					tempNode.m_posUnitStart = origin.ToGridVector();
					tempNode.m_posUnitEnd = origin.ToGridVector();
					tempNode.m_actionPosition = targetPoint.ToGridVector();
					tempNode.m_direction = (Vector3.Normalize(targetPoint - origin)).ToGridVector();
				}

				// Only the four layout fields are copied; all other fields of output_actionNode
				// keep their values.
				if (tempNode.actionContainer.m_actionData.m_action.Valid(unit, tempNode))
				{
					output_actionNode.m_posUnitStart = tempNode.m_posUnitStart;
					output_actionNode.m_posUnitEnd = tempNode.m_posUnitEnd;
					output_actionNode.m_actionPosition = tempNode.m_actionPosition;
					output_actionNode.m_direction = tempNode.m_direction;
					this.SetView(unit, output_actionNode, true);
					return;
				}
			}
		}

		// When no candidate in either pass is valid, output_actionNode is shown with whatever
		// layout it already held.
		this.SetView(unit, output_actionNode, true);
	}

	Vector3 circlePosistionTo;
	GameObject unitIllusion;
	/// <summary>
	/// Eases the unit circle toward circlePosistionTo, which SetViewInner sets, and grows the rings
	/// toward unit scale. Unscaled delta time keeps this motion going while the time scale is zero.
	/// </summary>
	void LateUpdate()
	{
		this.m_UnitCircle.transform.position = Vector3.Lerp(this.m_UnitCircle.transform.position, this.circlePosistionTo, 15f * Time.unscaledDeltaTime);
		if (m_MaxCircle.transform.localScale.x < 1)
		{
			this.m_MaxCircle.transform.localScale= Vector3.Lerp(this.m_MaxCircle.transform.localScale, Vector3.one, 10f * Time.unscaledDeltaTime);
		}
		if (m_MinCircle.transform.localScale.x < 1)
		{
			this.m_MinCircle.transform.localScale= Vector3.Lerp(this.m_MinCircle.transform.localScale, Vector3.one, 10f * Time.unscaledDeltaTime);
		}
	}

	/// <summary>
	/// Outlines the cells where the unit could move to and act, taken from the points the field
	/// marker returns around the unit within MaxDistance. Each point is probed as a move-and-act
	/// there, and the valid ones go into fieldPoints, which is used as a set; a repeated point
	/// would make Dictionary.Add throw.
	/// </summary>
	public void SetField(CB_UnitObject unit, CB_ActionNode actionNode)
	{

		CGridVector[] allpoints = CSingleton<CBS_Manager>.Instance.m_fieldMarker.GetAllPoints(unit.m_position, unit.m_radius, MaxDistance);

		Dictionary<CGridVector, CGridVector> fieldPoints = new Dictionary<CGridVector, CGridVector>();
		for (int i = 0; i < allpoints.Length; i++)
		{
			CB_ActionNode tempNode = actionNode.Clone();
			tempNode.m_posUnitStart = unit.m_position;
			tempNode.m_posUnitEnd = allpoints[i];
			tempNode.m_actionPosition = allpoints[i];
			if (tempNode.actionContainer.m_actionData.m_action.Valid(unit, tempNode))
			{
				fieldPoints.Add(allpoints[i], allpoints[i]);
			}
		}

		List<CGridVector> lineFieldPoints = new List<CGridVector>(fieldPoints.Keys);
		List<CGridVector> borderPoints = new List<CGridVector>();
		// A field point is on the border when any of its four axis neighbours, one unit away in x
		// or y, lies outside the field.
		for (int i = 0; i < lineFieldPoints.Count; i++)
		{
			CGridVector tempPos = lineFieldPoints[i];
			CGridVector tempPosShiftX = tempPos;
			CGridVector tempPosShiftNX = tempPos;
			CGridVector tempPosShiftY = tempPos;
			CGridVector tempPosShiftNY = tempPos;


			tempPosShiftX.x.unit += 1;
			tempPosShiftNX.x.unit -= 1;
			tempPosShiftY.y.unit += 1;
			tempPosShiftNY.y.unit -= 1;

			if (!fieldPoints.ContainsKey(tempPosShiftX) || !fieldPoints.ContainsKey(tempPosShiftNX) || !fieldPoints.ContainsKey(tempPosShiftY) || !fieldPoints.ContainsKey(tempPosShiftNY))
			{
				borderPoints.Add(tempPos);
			}
		}

		Dictionary<CGridVector, List<CGridVector>> borderPointsGraph = new Dictionary<CGridVector, List<CGridVector>>();
		// Border points are linked when they differ by at most one unit on each axis, diagonals
		// included; a point never links to itself because (0,0) is not among the accepted offsets.
		for (int i = 0; i < borderPoints.Count; i++)
		{
			borderPointsGraph[borderPoints[i]] = new List<CGridVector>();
			List<CGridVector> tempPoint = borderPointsGraph[borderPoints[i]];
			for (int j = 0; j < borderPoints.Count; j++)
			{
				CGridVector dir = borderPoints[i] - borderPoints[j];
				dir.x.unit = Math.Abs(dir.x.unit);
				dir.y.unit = Math.Abs(dir.y.unit);
				if (dir == new CGridVector(0, 1) || dir == new CGridVector(1, 0) || dir == new CGridVector(1, 1))
				{
					tempPoint.Add(borderPoints[j]);
				}
			}
		}

		// The walk starts at the first border point, so an empty field makes this index throw.
		// Each step removes the current point from its neighbours' lists and from the graph, then
		// moves to its first remaining neighbour, so no point is visited twice. The walk stops at
		// a point whose list holds the start or is empty.
		CGridVector startPoint = borderPoints[0];
		List<Vector3> points = new List<Vector3>();
		points.Add(startPoint.ToVector3());
		CGridVector searchPoint = startPoint;
		while (true)
		{
			Debug.Log(searchPoint);
			if (borderPointsGraph[searchPoint].Contains(startPoint))
			{
				break;
			}
			if (borderPointsGraph[searchPoint].Count < 1)
			{
				Debug.Log(borderPointsGraph[searchPoint].Count);
				break;
			}
			for (int i = 0; i < borderPointsGraph[searchPoint].Count; i++)
			{
				borderPointsGraph[borderPointsGraph[searchPoint][i]].Remove(searchPoint);
			}
			CGridVector nextPos = borderPointsGraph[searchPoint][0];
			points.Add(nextPos.ToVector3());

			borderPointsGraph.Remove(searchPoint);

			searchPoint = nextPos;

		}
		// The start point is appended again to close the outline.
		points.Add(startPoint.ToVector3());

		lines[0].positionCount = points.Count;
		lines[0].SetPositions(points.ToArray());
		lines[0].transform.position = Vector3.zero;
		lines[0].gameObject.SetActive(true);
	}


	/// <summary>
	/// Clones the current unit's view under m_UnitCircle with zero local offset and rotation,
	/// strips it down to a display copy, and paints its body and any Weapon_L, Weapon_R and
	/// Mesh_Root attachment with unitIllustion. Every painted renderer is recorded so that
	/// SetLocationAvailable can repaint it. The copy comes from the manager's current unit, not
	/// from a parameter.
	/// </summary>
	private void AddUnitIllusion()
	{
		this.unitIllusion = GameObject.Instantiate(CSingleton<CB_Manager>.Instance.m_currentUnit.unitView.reference.gameObject, m_UnitCircle.transform);
		this.unitIllusion.transform.localPosition = Vector3.zero;
		this.unitIllusion.transform.localRotation = Quaternion.identity;
		CB_UnitViewRef component = this.unitIllusion.GetComponent<CB_UnitViewRef>();
		C4IllusionShadowMeshUtil.DisableAllUselessComponentAndGameObjects(component);
		C4IllusionShadowMeshUtil.changeRendererMaterialListToTargetMat(component.rendererComponent, unitIllustion);
		this.m_unitIllusionMR.Add(component.rendererComponent);
		CB_Weapon cb_Weapon = C4IllusionShadowMeshUtil.changeAttachmentToTargetMaterial(component.animationHelper, CB_HierarchyHelper.Part.Weapon_L, unitIllustion);
		// Unity's bool conversion skips an attachment that is missing or destroyed.
		if (cb_Weapon)
		{
			this.m_unitIllusionMR.Add(cb_Weapon.MeshRenderer);
		}
		CB_Weapon cb_Weapon2 = C4IllusionShadowMeshUtil.changeAttachmentToTargetMaterial(component.animationHelper, CB_HierarchyHelper.Part.Weapon_R, unitIllustion);
		if (cb_Weapon2)
		{
			this.m_unitIllusionMR.Add(cb_Weapon2.MeshRenderer);
		}
		CB_Weapon cb_Weapon3 = C4IllusionShadowMeshUtil.changeAttachmentToTargetMaterial(component.animationHelper, CB_HierarchyHelper.Part.Mesh_Root, unitIllustion);
		if (cb_Weapon3)
		{
			this.m_unitIllusionMR.Add(cb_Weapon3.MeshRenderer);
		}
	}
	/// <summary>
	/// Placing the unit circle at the start right away makes LateUpdate's easing begin there rather
	/// than slide in from an old position; only movable actions get a copy of the unit.
	/// </summary>
	protected override void InitView(CB_UnitObject unit, CB_ActionNode actionNode)
	{
		m_UnitCircle.transform.position = actionNode.m_posUnitStart.ToVector3();
		if (circleInfo.movable)
		{
				this.AddUnitIllusion();

		}
	}

	protected override void SetViewInner(CB_UnitObject unit, CB_ActionNode actionNode, bool showContorl)
	{

		// This only sets the goal; LateUpdate moves the unit circle toward it over the following
		// frames.
		this.circlePosistionTo = actionNode.m_posUnitEnd.ToVector3();
		m_ActionArea.transform.position = actionNode.m_actionPosition.ToVector3();



		// Only the active variant of each pair, as chosen by SetLocationAvailable, is updated.
		if (m_movementLineNormal.gameObject.activeSelf)
		{
			m_movementLineNormal.Set(actionNode.m_posUnitStart.ToVector3() , actionNode.m_posUnitEnd.ToVector3() );
		}
		if (m_movementLineError.gameObject.activeSelf)
		{
			m_movementLineError.Set(actionNode.m_posUnitStart.ToVector3(), actionNode.m_posUnitEnd.ToVector3() );
		}

		// After a real move the circle faces along the path and the unit copy is shown; with no
		// move it takes the unit's own rotation and the copy is hidden, so LookRotation is only
		// ever given a nonzero vector.
		if ((actionNode.m_posUnitEnd - actionNode.m_posUnitStart).magnitude.unit > 0)
		{
			this.m_UnitCircle.transform.rotation = Quaternion.LookRotation(actionNode.m_posUnitEnd.ToVector3() - actionNode.m_posUnitStart.ToVector3());
			if (unitIllusion != null)
			{
				this.unitIllusion.SetActive(true);
			}
		}
		else
		{
			this.m_UnitCircle.transform.rotation = unit.m_rotation.ToQuaternion();
			if (unitIllusion != null)
			{
				this.unitIllusion.SetActive(false);
			}
		}

		// Any actionBlock other than NONE turns on the first SetMode flag for both action-line
		// variants.
		switch (circleInfo.actionBlock)
		{
			case CAreaInfo.EActionBlock.NONE:
				this.m_actionLineNormal.SetMode(false, false); 
				this.m_actionLineError.SetMode(false, false);
				break;
			default:
				this.m_actionLineNormal.SetMode(true, false);
				this.m_actionLineError.SetMode(true, false);
				break;
		}

		this.m_castLine.SetTeam(actionNode.actionContainer.m_ownerTeam, !showContorl);
		this.m_ActionAreaCircleNormal.SetTeam(actionNode.actionContainer.m_ownerTeam);
		this.m_ActionAreaCircleError.SetTeam(actionNode.actionContainer.m_ownerTeam);

		// Fixed actions show the action and cast lines by default, the cast line is dropped when
		// the action position equals the start, and the actionTime switch below can override
		// either.
		m_ActionLine.gameObject.SetActive(!circleInfo.movable);
		this.m_castLine.gameObject.SetActive( !circleInfo.movable);
		if((actionNode.m_actionPosition - actionNode.m_posUnitStart).magnitude.unit == 0)
		{
			this.m_castLine.gameObject.SetActive(false);
		}

		// INSTANT draws the action line from start to action position and hides the cast line,
		// while DELAY draws the cast line instead and hides the action line group; because this
		// runs after the defaults above, its choice wins.
		switch (circleInfo.actionTime)
		{
		case CAreaInfo.EActionTime.INSTANT:
			this.m_actionLineNormal.Set(actionNode.m_posUnitStart.ToVector3(), actionNode.m_actionPosition.ToVector3());
			this.m_actionLineError.Set(actionNode.m_posUnitStart.ToVector3(), actionNode.m_actionPosition.ToVector3());
			this.m_castLine.gameObject.SetActive(false);
			break;
		case CAreaInfo.EActionTime.DELAY:
			this.m_castLine.Set(actionNode.m_posUnitStart.ToVector3(), actionNode.m_actionPosition.ToVector3());
			m_ActionLine.gameObject.SetActive(false);
				break;
			default:
				break;
		}

		m_ActionArea.transform.position = actionNode.m_actionPosition.ToVector3();

		// Without control the range rings are hidden.
		if (!showContorl)
		{
			m_MaxCircle.gameObject.SetActive(false);
			m_MinCircle.gameObject.SetActive(false);
		}
	}
}
