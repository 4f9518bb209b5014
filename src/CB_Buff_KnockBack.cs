/*
 * Pushes or pulls the unit in grid steps on attach. It takes a direction from the triggering
 * action node or, in RADIAL mode, from the action point to the unit. It then walks up to Distance
 * steps along it, trying two sideways offsets when a cell collides and stopping at the first step
 * where none is free. The unit's grid position is set at once, the move is animated later, and the
 * buff detaches.
 */
using System;
using System.Collections;
using IxriTro.Discription.Standard;
using UnityEngine;
using CMath;


public class CB_Buff_KnockBack : CB_Buff
{
    public const string BuffClassName = "KnockBack";

    const float sidebais = 0.75f;
    public class BuffInfo
    {
        [CSONSerialization("KnockBackType")] public EKnockBackType KnockBackType;
        [CSONSerialization("Distance")] public CGridUnit Distance;
    }

    public override string GetBuffClassName()
    {
        return BuffClassName;
    }

    protected override void OnAttach()
    {
        BuffInfo buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);


        //获取Action信息，确定怎么击飞
        CB_ActionNode actionNode = CSON.FromCSON<CB_ActionNode>(buffData.m_param);

        CGridVector targetPosition = unitObject.m_position;
        // The action's start position is the reference cell passed to every NearestGrid snap.
        CGridVector actionPosition = actionNode.m_posUnitStart;
        var direction = actionNode.m_direction;
        // A zero stored direction falls back to the vector from the action start to the action
        // point.
        if (direction == CGridVector.zero)
        {
            direction = actionNode.m_actionPosition - actionNode.m_posUnitStart;
        }
        direction.Normalize();

        if (buffInfo.KnockBackType == EKnockBackType.RADIAL)
        {
            targetPosition = unitObject.m_position;
            // RADIAL points from the action point outward through the unit, so a positive Distance
            // pushes units away from the impact. A unit standing on the action point uses the
            // action's own direction instead.
            direction = unitObject.m_position - actionNode.m_actionPosition;
            if (direction == CGridVector.zero)
            {
                direction = actionNode.m_actionPosition - actionNode.m_posUnitStart;
            }
            direction.Normalize();
        }

        // The axis is perpendicular to the direction: (1,0) gives axis (0,-1).
        var axis = new CGridVector(direction.y, -direction.x);

        //开始击飞
        if (buffInfo.Distance.unit > 0)
        {
            for (int i = 1; i <= buffInfo.Distance.unit; i++)
            {
                // Each step is measured from the starting position along the straight line, so a
                // sidestep on one step does not shift the following steps.
                CGridVector pos = CGridVector.NearestGrid(actionPosition, unitObject.m_position + direction * i);
                if (CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(unitObject.m_id, pos, unitObject.m_radius.unit))
                {
                    bool sidestepped = false;
                    // sidei takes 0.75, then -0.75; the next value, -2.25, fails the test against
                    // -2.25, so exactly two offsets are tried.
                    for (float sidei = sidebais; sidei > -sidebais - 1.5f; sidei -= 1.5f)
                    {
                        pos = CGridVector.NearestGrid(actionPosition, unitObject.m_position + direction * i + axis * sidei);
                        if (!CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(unitObject.m_id, pos, unitObject.m_radius.unit))
                        {
                            targetPosition = pos;
                            sidestepped = true;
                            break;
                        }
                    }
                    // With the straight cell and both offsets blocked, the walk ends and the last
                    // free cell found stays the target. If step one is blocked, the unit stays
                    // put.
                    if (!sidestepped)
                    {
                        break;
                    }
                }
                else
                {
                    targetPosition = pos;
                }
            }
        }

        // A negative Distance walks against the direction, pulling the unit; zero moves nothing.
        if (buffInfo.Distance.unit < 0)
        {
            for (int i = -1; i >= buffInfo.Distance.unit; i--)
            {
                CGridVector pos = CGridVector.NearestGrid(actionPosition, unitObject.m_position + direction * i);
                if (CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(unitObject.m_id, pos, unitObject.m_radius.unit))
                {
                    bool sidestepped = false;
                    for (float sidei = sidebais; sidei > -sidebais - 1.5f; sidei -= 1.5f)
                    {
                        pos = CGridVector.NearestGrid(actionPosition, unitObject.m_position + direction * i + axis * sidei);
                        if (!CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(unitObject.m_id, pos, unitObject.m_radius.unit))
                        {
                            targetPosition = pos;
                            sidestepped = true;
                            break;
                        }
                    }
                    if (!sidestepped)
                    {
                        break;
                    }
                }
                else
                {
                    targetPosition = pos;
                }
            }
        }

        unitObject.m_position = targetPosition;

        CB_Coroutine_Utility.Next(Animate(unitObject.m_id, unitObject.m_position.ToVector3(), unitObject.Clone()));

        Detach();
    }

    private IEnumerator Animate(int unitid, Vector3 pos, CB_UnitObject unitupdate)
    {
        Hashtable ht = new Hashtable();
        ht["position"] = (Vector3)pos;
        ht["delay"] = 0.05f;

        ht["time"] = 0.3f;

        ht["easetype"] = "easeOutQuad";
        iTween.MoveTo(CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(unitid).unitView.gameObject, ht);
        unitObject.unitView.UpdateHud(unitupdate);
        // The 0.35 s wait covers the 0.05 s delay plus the 0.3 s tween before the queue moves on.
        yield return new WaitForSeconds(0.35f);
    }

    public enum EKnockBackType
    {
        DIRECTIONAL,
        RADIAL
    }
}
