/*
 * Plans and plays a computer-controlled unit's turn. OnSetUp stores the targeting mode and the
 * setup parameters. OnAction then repeatedly picks an enemy with getTarget and tries an attack
 * through getAction. Failing that, it walks toward the enemy through TraceEnemy, which uses the
 * base class's pathfinder. Each chosen action is appended to the turn data and played at once, so
 * later choices start where the previous action ends (getSelfPosition). A turn holds at most one
 * attack and at most one move, never a move after an attack, and a lone wait action when nothing
 * else is possible.
 */
using IxriTro.Discription.Standard;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CMath;

public class CB_UnitView_AI : CB_UnitView_AI_General
{
    /// <summary>
    /// Targeting mode parsed in OnSetUp; getTarget dereferences it, so OnSetUp must run before
    /// OnAction.
    /// </summary>
    private CB_UnitView_AI.UnitViewData unitViewData;

    /// <summary>
    /// Setup parameters kept for getAction, which reads their "Actions" array on every attack
    /// attempt.
    /// </summary>
    private CSON parameter = new CSON();

    /// <summary>
    /// Set true near the end of OnAction and cleared by Wait(); OnAction polls it once per frame
    /// until then.
    /// </summary>
    private bool wait = true;

    public CB_UnitView_AI()
    {
    }

    /// <summary>
    /// Looks for a walking step toward target, relaxing the stand-off distance from 1 to 3 to 6
    /// when no path is found, each search capped at 250 iterations. Only Path[0] is used: the first
    /// node after the start, taken from the neighbour search around the unit's position. The result
    /// goes into anr because an iterator cannot return a value; anr.ActionNode stays null when all
    /// three searches fail.
    /// </summary>
    private IEnumerator TraceEnemy(CB_UnitObject target, CB_UnitView_AI.ActionNodeReturn anr)
    {
        CB_UnitView_AI_General.GetTraceTargetTargetResult gttr = new CB_UnitView_AI_General.GetTraceTargetTargetResult();
        yield return base.StartCoroutine(base.GetTraceTargetPath(target, gttr, 1f, null, 250));
        if (gttr.Path == null)
        {
            gttr = new CB_UnitView_AI_General.GetTraceTargetTargetResult();
            float leastDistance = 3f;
            yield return base.StartCoroutine(base.GetTraceTargetPath(target, gttr, leastDistance, null, 250));
        }
        if (gttr.Path == null)
        {
            gttr = new CB_UnitView_AI_General.GetTraceTargetTargetResult();
            float leastDistance = 6f;
            yield return base.StartCoroutine(base.GetTraceTargetPath(target, gttr, leastDistance, null, 250));
        }
        if (gttr.Path != null)
        {
            // The move starts from the live unit position rather than getSelfPosition.
            CB_ActionNode a = CB_ActionNode.Build("_card_move", this.unitObject);
            a.m_posUnitStart = this.unitObject.m_position;
            a.m_posUnitEnd = gttr.Path[0];
            a.m_actionPosition = a.m_posUnitEnd;
            anr.ActionNode = a;
        }
        yield break;
    }

    protected override void OnSetUp(CB_UnitView.BehaviourType behaviourType, CSON param)
    {
        base.OnSetUp(behaviourType, param);
        this.unitViewData = CSON.FromCSON<CB_UnitView_AI.UnitViewData>(param);
        this.parameter = param.Clone();
    }

    /// <summary>
    /// Picks the enemy (different m_team) among the active targetable units by the configured mode.
    /// Strict "&lt;" keeps the earliest of tied units; returns null when no enemy exists or the
    /// mode matches no branch.
    /// </summary>
    private CB_UnitObject getTarget()
    {
        if (this.unitViewData.Target == CB_UnitView_AI.ETarget.LEAST_DISTANCE)
        {
            CB_UnitObject[] m_activeTargetableUnits = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
            CB_UnitObject result = null;
            CGridUnit maxValue = CGridUnit.MaxValue;
            foreach (CB_UnitObject cb_UnitObject in m_activeTargetableUnits)
            {
                if (cb_UnitObject.m_team != this.unitObject.m_team)
                {
                    CGridUnit a = CGridVector.Distance(cb_UnitObject.m_position, this.unitObject.m_position);
                    if (a < maxValue)
                    {
                        maxValue = a;
                        result = cb_UnitObject;
                    }
                }
            }
            return result;
        }
        if (this.unitViewData.Target == CB_UnitView_AI.ETarget.LEAST_HP)
        {
            CB_UnitObject[] m_activeTargetableUnits2 = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
            CB_UnitObject result2 = null;
            // Starts at float.MaxValue so the first enemy with a finite hp replaces it.
            float num = 3.40282347E+38f;
            foreach (CB_UnitObject cb_UnitObject2 in m_activeTargetableUnits2)
            {
                if (cb_UnitObject2.m_team != this.unitObject.m_team)
                {
                    if (cb_UnitObject2.m_hp < num)
                    {
                        num = cb_UnitObject2.m_hp;
                        result2 = cb_UnitObject2;
                    }
                }
            }
            return result2;
        }
        if (this.unitViewData.Target == CB_UnitView_AI.ETarget.OPTIMAL)
        {
            CB_UnitObject[] m_activeTargetableUnits3 = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
            CB_UnitObject result3 = null;
            float num2 = 3.40282347E+38f;
            foreach (CB_UnitObject cb_UnitObject3 in m_activeTargetableUnits3)
            {
                if (cb_UnitObject3.m_team != this.unitObject.m_team)
                {
                    // Smaller of hp/10 and distance/6; e.g. hp 30 at distance 12 scores min(3, 2)
                    // = 2 and beats hp 50 at distance 18 (min(5, 3) = 3).
                    float num3 = Mathf.Min(cb_UnitObject3.m_hp / 10f, CGridVector.Distance(cb_UnitObject3.m_position, this.unitObject.m_position).unit / 6f);
                    if (num3 < num2)
                    {
                        num2 = num3;
                        result3 = cb_UnitObject3;
                    }
                }
            }
            return result3;
        }
        return null;
    }

    /// <summary>
    /// Where the unit will stand after the actions already queued this turn, so planning chains
    /// from the last queued action's end position.
    /// </summary>
    private CGridVector getSelfPosition(CB_TurnData turnData)
    {
        if (turnData.m_actions.Count == 0)
        {
            return this.unitObject.m_position;
        }
        return turnData.m_actions[turnData.m_actions.Count - 1].m_posUnitEnd;
    }

    /// <summary>
    /// Returns the first action id in the configured list that is valid here and whose GetTarget
    /// includes target, or null.
    /// </summary>
    private CB_ActionNode getAction(CB_UnitObject target, CB_TurnData turnData)
    {
        CSON csonactions = this.parameter["Actions"].Array;
        for (int i = 0; i < this.unitObject.m_skill.Count; i++)
        {
            if (this.unitObject.m_skill[i].Available())
            {
                // Every available skill writes to the same last slot, so only the last available
                // skill in m_skill ends up there.
                csonactions[Mathf.Max(0, csonactions.Count - 1)].String = this.unitObject.m_skill[i].Actionid;
            }
        }
        for (int j = 0; j < csonactions.Count; j++)
        {
            CB_ActionNode cb_ActionNode = CB_ActionNode.Build(csonactions[j].String, this.unitObject);
            cb_ActionNode.m_posUnitStart = this.getSelfPosition(turnData);
            cb_ActionNode.m_posUnitEnd = cb_ActionNode.m_posUnitStart;
            // Reach of this action as derived from its "Area" data and the unit's radius.
            CGridUnit maxActionDistance = CActionReader.ReadAreaInfo(cb_ActionNode.actionContainer.m_actionData.m_param.GetObject("Area")).GetMaxActionDistance(this.unitObject.m_radius);
            cb_ActionNode.m_actionPosition = target.m_position;
            // An aim point out of reach is pulled back along the line to target to exactly
            // maxActionDistance, then snapped to a grid point.
            if (CGridVector.Distance(cb_ActionNode.m_posUnitStart, cb_ActionNode.m_actionPosition) > maxActionDistance)
            {
                cb_ActionNode.m_actionPosition = cb_ActionNode.m_posUnitStart + (cb_ActionNode.m_actionPosition - cb_ActionNode.m_posUnitStart).normalized * maxActionDistance;
                cb_ActionNode.m_actionPosition = CGridVector.NearestGrid(cb_ActionNode.m_posUnitStart, cb_ActionNode.m_actionPosition);
            }
            // Range is measured to the target's edge: at distance 5 with target radius 1 and reach
            // 4, 5 - 1 = 4 ≤ 4, so the target is named explicitly.
            if (CGridVector.Distance(cb_ActionNode.m_posUnitStart, target.m_position).unit - target.m_radius.unit <= maxActionDistance.unit)
            {
                cb_ActionNode.m_TargetUnitIds = new List<int>();
                cb_ActionNode.m_TargetUnitIds.Add(target.m_id);
            }
            if (cb_ActionNode.actionContainer.m_actionData.m_action.Valid(this.unitObject, cb_ActionNode))
            {
                List<CB_UnitObject> target2 = cb_ActionNode.actionContainer.m_actionData.m_action.GetTarget(this.unitObject, cb_ActionNode);
                for (int k = 0; k < target2.Count; k++)
                {
                    if (target2[k].m_id == target.m_id)
                    {
                        return cb_ActionNode;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Up to three passes each try an attack, then a move, then fall back. A typical turn is: move
    /// (pass 1), attack from the new spot (pass 2), nothing left (pass 3).
    /// </summary>
    protected override IEnumerator OnAction(CB_TurnData turnData)
    {
        CB_Coroutine_Utility.SubAction++;
        // Queues a camera focus on this unit before planning starts.
        CB_Coroutine_Utility.Next(CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine(base.transform.position));
        int moveCount = 0;
        int attackCount = 0;
        int actionCount = 0;
        while (actionCount < 3)
        {
            CB_UnitObject target = this.getTarget();
            bool acted = false;
            // attackCount ≤ 0 caps attacks at one per turn.
            if (target != null && attackCount <= 0)
            {
                CB_ActionNode action = this.getAction(target, turnData);
                if (action != null)
                {
                    turnData.m_actions.Add(action);
                    attackCount++;
                    acted = true;
                }
            }
            // A move is tried only when no attack has happened yet and no move has been made.
            if (!acted && target != null && attackCount <= 0 && moveCount <= 0)
            {
                CB_UnitView_AI.ActionNodeReturn anr = new CB_UnitView_AI.ActionNodeReturn();
                yield return base.StartCoroutine(this.TraceEnemy(target, anr));
                if (anr.ActionNode != null)
                {
                    turnData.m_actions.Add(anr.ActionNode);
                    moveCount++;
                    acted = true;
                }
            }
            // With nothing queued at all, a wait action fills the turn and actionCount 99 ends the
            // loop after it plays; otherwise the pass is spent without playing anything.
            if (!acted)
            {
                if (turnData.m_actions.Count == 0)
                {
                    CB_ActionNode cb_ActionNode = CB_ActionNode.Build("_card_wait", turnData.m_currentUnit);
                    cb_ActionNode.m_posUnitStart = this.getSelfPosition(turnData);
                    cb_ActionNode.m_posUnitEnd = cb_ActionNode.m_posUnitStart;
                    cb_ActionNode.m_actionPosition = cb_ActionNode.m_posUnitStart;
                    turnData.m_actions.Add(cb_ActionNode);
                    actionCount = 99;
                }
                else
                {
                    actionCount++;
                    continue;
                }
            }
            // Plays only the action just appended, so its end position is settled before the next
            // pass plans.
            yield return CB_Coroutine.StartNewCoroutine(base.OnSingleAction(turnData, turnData.m_actions.Count - 1));
            actionCount++;
        }
        // Advances the shared action counters and phase, then blocks until CB_Coroutine_Utility
        // runs the queued Wait coroutine.
        CB_Coroutine_Utility.ActionNumber++;
        CB_Coroutine_Utility.ActionPhase = CB_Coroutine_Utility.EActionPhase.ACTION;
        CB_Coroutine_Utility.SubAction++;
        this.wait = true;
        CB_Coroutine_Utility.Next(this.Wait());
        while (this.wait)
        {
            yield return 0;
        }
        yield break;
    }

    /// <summary>
    /// Only clears wait; it marks the point in the shared coroutine queue that OnAction waits for.
    /// </summary>
    private IEnumerator Wait()
    {
        this.wait = false;
        yield break;
    }

    /// <summary>
    /// Mutable holder letting TraceEnemy hand its result back to OnAction.
    /// </summary>
    private class ActionNodeReturn
    {
        public CB_ActionNode ActionNode;
    }

    /// <summary>
    /// Shape parsed from the setup parameters; only Target is read.
    /// </summary>
    private class UnitViewData
    {
        public CB_UnitView_AI.ETarget Target;
    }

    private enum ETarget
    {
        OPTIMAL,
        LEAST_HP,
        LEAST_DISTANCE
    }
}
