/*
 * Previews a single-target action around a unit. Setup reads the action's circular area settings
 * and picks flat or arced line mode. Starting control works out the reach rings, records eligible
 * targets and colours every targetable unit by whether the action would be valid on it. Each
 * control update clamps and grid-snaps the aim point, snaps it to the nearest eligible unit, and
 * writes the result into the output action node. Each step relies on circleInfo, MaxDistance,
 * MinDistance and allTargets left by the one before.
 */
using IxriTro.Discription.Standard;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CMath;

public class CB_ANV_Single : CB_ANV_General
{
    [Sirenix.OdinInspector.FoldoutGroup("ActionArea")]
    public GameObject m_ActionArea;
    [Sirenix.OdinInspector.FoldoutGroup("ActionArea")]
    public CB_ANVComponent_CircleActionArea m_actionAreaNormal;
    [Sirenix.OdinInspector.FoldoutGroup("ActionArea")]
    public CB_ANVComponent_CircleActionArea m_actionAreaError;

    [Sirenix.OdinInspector.FoldoutGroup("ActionLine")]
    public GameObject m_ActionLine;
    [Sirenix.OdinInspector.FoldoutGroup("ActionLine")]
    public CB_ANVComponent_ActionLineSet m_actionLineNormal;
    [Sirenix.OdinInspector.FoldoutGroup("ActionLine")]
    public CB_ANVComponent_ActionLineSet m_actionLineError;

    public CGeo2D_Cricle m_MaxCircle;
    public CGeo2D_Cricle m_MinCircle;

    private CCircleInfo circleInfo;

    /// <summary>
    /// These stay -1 until InitControl sets them from the area info or from the unit's move range.
    /// </summary>
    private float MaxDistance = -1f;
    private float MinDistance = -1f;
    List<CB_UnitObject> allTargets = new List<CB_UnitObject>();

    public override void OnSetUp()
    {
        MaxDistance = -1f;
        circleInfo = new CCircleInfo();
        if(actionInfo.m_param.ContainsKey("Area"))
        {
            CSON circleInfoSo = actionInfo.m_param.GetObject("Area");
            circleInfo = CActionReader.ReadCircleInfo(circleInfoSo);
        }
        // A zero radius hides the area marker instead of sizing it.
        if(circleInfo.GetRadius().unit > 0)
        {
            m_actionAreaNormal.SetSize(circleInfo.GetRadius().unityUnit);
            m_actionAreaError.SetSize(circleInfo.GetRadius().unityUnit);
        }
        else
        {
            m_ActionArea.SetActive(false);
        }

        // Any action-blocking setting draws flat lines, otherwise the lines are arced. Both line
        // sets always show the pointer.
        if(circleInfo.actionBlock != CAreaInfo.EActionBlock.NONE)
        {
            m_actionLineNormal.SetMode(true,true);

            m_actionLineError.SetMode(true,true);
        }
        else
        {
            m_actionLineNormal.SetMode(false,true);

            m_actionLineError.SetMode(false,true);
        }

        // The rings start collapsed and are grown by Update.
        m_MaxCircle.transform.localScale = Vector3.zero;
        m_MinCircle.transform.localScale = Vector3.zero;
    }

    public void Update()
    {
        // Each frame closes 10 * deltaTime of the remaining gap to full size, which is about a
        // sixth at 60 fps.
        if(m_MaxCircle.transform.localScale.x < 1f)
            m_MaxCircle.transform.localScale = Vector3.Lerp(m_MaxCircle.transform.localScale,Vector3.one,10*Time.deltaTime);

        if(m_MinCircle.transform.localScale.x < 1f)
            m_MinCircle.transform.localScale = Vector3.Lerp(m_MinCircle.transform.localScale,Vector3.one,10*Time.deltaTime);
    }

    /// <summary>
    /// Only one of the normal and error variants of the area and the line is active at a time.
    /// </summary>
    public override void SetLocationAvailable(bool available)
    {
        if(available)
        {
            m_actionAreaNormal.gameObject.SetActive(true);
            m_actionAreaError.gameObject.SetActive(false);

            m_actionLineNormal.gameObject.SetActive(true);

            m_actionLineError.gameObject.SetActive(false);
        }
        else
        {
            m_actionAreaNormal.gameObject.SetActive(false);
            m_actionAreaError.gameObject.SetActive(true);

            m_actionLineNormal.gameObject.SetActive(false);
            m_actionLineError.gameObject.SetActive(true);
        }
    }

    protected override void InitControl(Vector3 origin, Vector3 target,CB_UnitObject unit,CB_ActionNode output_actionNode)
    {
        // A movable action measures reach by movement range and has no minimum. It falls back to
        // the unit's MoveDistance status when the area sets none.
        if(circleInfo.movable)
        {
            if(circleInfo.moveDistance.unit  == 0)
            {
                circleInfo.moveDistance = unit.GetStatus("MoveDistance").GridUnit;
            }
            MaxDistance = circleInfo.moveDistance.unityUnit;
            MinDistance = 0;
        }
        else
        {
            MaxDistance = circleInfo.GetMaxActionDistance(unit.m_radius).unityUnit;
            MinDistance = circleInfo.GetMinActionDistance(unit.m_radius).unityUnit;
        }

        // The first two arguments scale with reach: MaxDistance 4 gives 4.04 and 2. The inner ring
        // uses 0.99 times MinDistance and a negated half.
        m_MaxCircle.Init(MaxDistance + MaxDistance / 2 * 0.02f, MaxDistance / 2, 1, m_MaxCircle.m_color);
        m_MaxCircle.transform.position = origin;

        m_MinCircle.Init(MinDistance - MinDistance / 2 * 0.02f, -MinDistance / 2, 1, m_MinCircle.m_color);
        m_MinCircle.transform.position = origin;

        // Each unit is probed on a clone, so the real output node is untouched.
        CB_ActionNode preview_actionNode = output_actionNode.Clone();

        CB_UnitObject[] targetUnits = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
        for (int i = 0; i < targetUnits.Length; i++)
        {
            // Filters by target type the candidates that ControlInner may snap to.
            if (circleInfo.targetType == CAreaInfo.ETargetType.ALL ||
                (circleInfo.targetType == CAreaInfo.ETargetType.ALL_NO_SELF && targetUnits[i].m_id != unit.m_id) ||
                (circleInfo.targetType == CAreaInfo.ETargetType.ALLY && targetUnits[i].m_team == unit.m_team) ||
                (circleInfo.targetType == CAreaInfo.ETargetType.ALLY_NO_SELF && targetUnits[i].m_id != unit.m_id && targetUnits[i].m_team == unit.m_team) ||
                (circleInfo.targetType == CAreaInfo.ETargetType.ENEMY && targetUnits[i].m_team != unit.m_team) ||
                (circleInfo.targetType == CAreaInfo.ETargetType.SELF && targetUnits[i].m_id == unit.m_id))
            {
                    allTargets.Add(targetUnits[i]);
            }
            // Validity colouring is tested for every targetable unit, filtered or not, with the
            // origin as both start and end.
            preview_actionNode.m_TargetUnitIds.Clear();
            preview_actionNode.m_TargetUnitIds.Add(targetUnits[i].m_id);
            preview_actionNode.m_actionPosition = targetUnits[i].m_position;
            preview_actionNode.m_posUnitStart = origin.ToGridVector();
            preview_actionNode.m_posUnitEnd = origin.ToGridVector();
            if (preview_actionNode.actionContainer.m_actionData.m_action.Valid(unit, preview_actionNode))
            {
                targetUnits[i].unitView.SetColor(CB_UnitView.EUnitColorMode.Selectable);
            }
            else
            {
                targetUnits[i].unitView.SetColor(CB_UnitView.EUnitColorMode.InActive);
            }
        }

        // The scene tint is applied after 0.3 s, using the same reach converted to grid units.
        StartCoroutine(waitColorChange(CGridVector.From(origin), CGridUnit.FromUnityUnit(MaxDistance), CGridUnit.FromUnityUnit(MinDistance)));
    }

    IEnumerator waitColorChange(CGridVector pos, CGridUnit radius, CGridUnit minRadius)
    {
        yield return new WaitForSeconds(0.3f);
        CSingleton<CBUI_Manager>.Instance.SetSceneTincArea(new Color(0.3f, 0.3f, 0.3f),pos, radius, minRadius);

    }


    protected override void ControlInner(Vector3 origin, Vector3 target, CB_UnitObject unit, CB_ActionNode output_actionNode)
    {
        // Limits the aim point to MaxDistance from the origin, then snaps it to a grid point.
        if (Vector3.Distance(origin, target) > MaxDistance)
            target = origin + Vector3.Normalize(target - origin) * MaxDistance;

        target = CGridVector.NearestGrid(origin.ToGridVector(), target.ToGridVector()).ToVector3();

        List<CB_UnitObject> testTargetUnits = allTargets;

        int nearestTarget = -1;
        float currentDistance = 0.0f;
        // Candidates must overlap the action circle built from GetMaxActionDistance, even for
        // movable actions. When MinDistance is positive they must also fail blockArea's Inscribe
        // test.
        CCollision2D_Circle actionArea = new CCollision2D_Circle(origin, circleInfo.GetMaxActionDistance(unit.m_radius));
        CCollision2D_Circle blockArea = new CCollision2D_Circle(origin, circleInfo.GetMinActionDistance(unit.m_radius));
        foreach (var testTargetUnit in testTargetUnits)
        {
            // The first accepted unit only needs to be within a CGridUnit of 100 of the aim point.
            // Later units must also be closer than the current best, so the nearest wins and ties
            // keep the earlier unit.
            if (nearestTarget == -1)
            {
                if (actionArea.Overlap(CGridVector.zero, CRotation.zero,
                    testTargetUnit.m_position, testTargetUnit.m_radius))
                {
                    if (MinDistance > 0)
                    {
                        if (blockArea.Inscribe(CGridVector.zero, CRotation.zero,
                        testTargetUnit.m_position, testTargetUnit.m_radius))
                        {
                            continue;
                        }
                    }


                    var distance = Vector3.Distance(target, testTargetUnit.m_position.ToVector3());
                    var judgeDistance = new CGridUnit(100f);
                    if (distance < judgeDistance.unityUnit)
                    {
                        currentDistance = distance;
                        nearestTarget = testTargetUnit.m_id;
                    }
                }
            }
            else
            {
                if (actionArea.Overlap(CGridVector.zero, CRotation.zero,
                        testTargetUnit.m_position, testTargetUnit.m_radius))
                {
                    if (MinDistance > 0)
                    {
                        if (blockArea.Inscribe(CGridVector.zero, CRotation.zero,
                        testTargetUnit.m_position, testTargetUnit.m_radius))
                        {
                            continue;
                        }
                    }

                    var distance = Vector3.Distance(target, testTargetUnit.m_position.ToVector3());
                    if (distance < currentDistance)
                    {
                        var judgeDistance = new CGridUnit(100f);
                        if (distance < judgeDistance.unityUnit)
                        {
                            currentDistance = distance;
                            nearestTarget = testTargetUnit.m_id;
                        }
                    }

                }
            }
        }


        // A fresh list is made each call and stays empty when no unit qualifies. A found unit
        // replaces the aim point with its position.
        output_actionNode.m_TargetUnitIds = new List<int>();
        if (nearestTarget != -1)
        {
            target = CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(nearestTarget).m_position.ToVector3();
            output_actionNode.m_TargetUnitIds.Add(nearestTarget);
        }

        if (circleInfo.movable)
        {
            // Movable with no action reach: the unit moves to the aim point and acts there.
            if(circleInfo.GetMaxActionDistance(unit.m_radius).unit  == 0)
            {
                output_actionNode.m_posUnitStart = origin.ToGridVector();
                output_actionNode.m_posUnitEnd = target.ToGridVector();
                output_actionNode.m_actionPosition = target.ToGridVector();
                output_actionNode.m_direction = Vector3.Normalize(target - origin).ToGridVector();

                m_ActionArea.transform.position = target;
            }
            else
            {
                output_actionNode.m_posUnitStart = origin.ToGridVector();
                output_actionNode.m_posUnitEnd = target.ToGridVector();
                // Otherwise the action lands one action reach beyond the aim point along the move
                // direction, where the line and area marker go.
                var actionLinePos = target + Vector3.Normalize(target - origin) * circleInfo.GetMaxActionDistance(unit.m_radius).unityUnit;
                m_actionLineNormal.Set(target, actionLinePos);
                m_actionLineError.Set(target, actionLinePos);
                output_actionNode.m_actionPosition = actionLinePos.ToGridVector();
                output_actionNode.m_direction = Vector3.Normalize(target - origin).ToGridVector();
                m_ActionArea.transform.position = actionLinePos;
            }

        }
        else
        {
            // Fixed-position action: start and end are both the origin, and the action hits the
            // aim point.
            m_actionLineNormal.Set(origin, target);
            m_actionLineError.Set(origin, target);
            output_actionNode.m_posUnitStart = origin.ToGridVector();
            output_actionNode.m_posUnitEnd = origin.ToGridVector();
            output_actionNode.m_actionPosition = target.ToGridVector();
            output_actionNode.m_direction = Vector3.Normalize(target - origin).ToGridVector();

            m_ActionArea.transform.position = target;
        }



        SetView(unit,output_actionNode,true);

    }

    protected override void InitView(CB_UnitObject unit,CB_ActionNode actionNode)
    {

    }

    protected override void SetViewInner(CB_UnitObject unit, CB_ActionNode actionNode,bool showContorl)
    {
        // Redraws both line variants from the recorded start to the action position. The rings and
        // line are then shown or hidden with the control flag.
        m_actionLineNormal.Set(actionNode.m_posUnitStart.ToVector3(), actionNode.m_actionPosition.ToVector3());
        m_actionLineError.Set(actionNode.m_posUnitStart.ToVector3(), actionNode.m_actionPosition.ToVector3());

        m_MaxCircle.gameObject.SetActive(showContorl);
        m_MinCircle.gameObject.SetActive(showContorl);

        m_ActionLine.gameObject.SetActive(showContorl);

    }
}
