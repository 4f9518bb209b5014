/*
 * Finds a path that brings an AI unit within a chosen distance of a target unit.
 * GetTraceTargetPath is the protected entry point: it runs GetTraceTargetPathInner, which first
 * checks that some collision-free spot near the target meets the arrival test. The inner search
 * then runs an A*-style best-first search, with NearByNode supplying neighbours and h the
 * estimate. The arrival rule is a DTraceTargetCheck delegate that defaults to
 * TraceTargetCheck_CloseUp. Results come back through holder objects, and the search yields frames
 * while it runs, so callers must wait on it via StartCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CMath;

public abstract class CB_UnitView_AI_General : CB_UnitViewBasic
{
    /// <summary>
    /// Debug spheres drawn while step mode is on; destroyed at each step and after a search ends.
    /// </summary>
    private List<GameObject> gos = new List<GameObject>();

    /// <summary>
    /// Slack added to the close-up distance so positions just outside the exact sum of radii still
    /// count.
    /// </summary>
    private float inflection = 0.2f;

    protected CB_UnitView_AI_General()
    {
    }

    /// <summary>
    /// Leaves output.Path null when no path is found or the path is only the start point. Otherwise
    /// output.Path lists the positions after the start: an inner path [start, a, b] becomes [a, b].
    /// </summary>
    protected IEnumerator GetTraceTargetPath(CB_UnitObject target, CB_UnitView_AI_General.GetTraceTargetTargetResult output, float leastDistance = 1f, CB_UnitView_AI_General.DTraceTargetCheck check = null, int maxInteration = 250)
    {
        if (check == null)
        {
            check = new CB_UnitView_AI_General.DTraceTargetCheck(this.TraceTargetCheck_CloseUp);
        }
        CB_UnitView_AI_General.GetTraceTargetTargetInnerResult result = new CB_UnitView_AI_General.GetTraceTargetTargetInnerResult();
        yield return base.StartCoroutine(this.GetTraceTargetPathInner(target, result, new CGridUnit(leastDistance), maxInteration, check));
        for (int i = 0; i < this.gos.Count; i++)
        {
            UnityEngine.Object.Destroy(this.gos[i]);
        }
        if (result.Path != null && result.Path.Count > 1)
        {
            if (output != null)
            {
                output.Path = new List<CGridVector>();
                for (int j = 1; j < result.Path.Count; j++)
                {
                    output.Path.Add(result.Path[j].pos);
                }
            }
        }
        else if (output != null)
        {
            output.Path = null;
        }
        yield break;
    }

    protected bool TraceTargetCheck_CloseUp(CB_UnitObject unit, CB_UnitObject target, CGridVector x, CGridUnit leastDistance)
    {
        // Arrived when exactly on the target or closer than both radii plus leastDistance plus
        // inflection; e.g. radii 0.5 and 0.5 with leastDistance 1 means closer than 2.2.
        return x == target.m_position || (x - target.m_position).magnitude.unit < unit.m_radius.unit + target.m_radius.unit + leastDistance.unit + this.inflection;
    }

    private IEnumerator GetTraceTargetPathInner(CB_UnitObject target, CB_UnitView_AI_General.GetTraceTargetTargetInnerResult output, CGridUnit leastDistance, int MaxInteration, CB_UnitView_AI_General.DTraceTargetCheck check)
    {
        // Neighbour search radius per step, so each path hop covers at most the reach that
        // GetAllPoints gives for this radius.
        float moveDistance = this.unitObject.GetStatus("MoveDistance").GridUnit.unit;
        // Scan radius uses inflection twice, slightly wider than the arrival test, so points near
        // the threshold are still examined.
        CGridVector[] targetnearby = CSingleton<CBS_Manager>.Instance.m_fieldMarker.GetAllPoints(target.m_position, this.unitObject.m_radius, this.unitObject.m_radius + target.m_radius + new CGridUnit(leastDistance.unit + this.inflection + this.inflection));
        bool nearbyFound = false;
        for (int j = 0; j < targetnearby.Length; j++)
        {
            if (check(this.unitObject, target, targetnearby[j], leastDistance) && !CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(this.unitObject.m_id, targetnearby[j], this.unitObject.m_radius.unit, true, false))
            {
                nearbyFound = true;
                break;
            }
        }
        // Bails out early, leaving output.Path null, when no point around the target both passes
        // the check and is free of collisions.
        if (!nearbyFound)
        {
            Debug.Log("Path Finding: No Nearby Point");
            yield break;
        }

        List<CB_UnitView_AI_General.GridPoint> closeSet = new List<CB_UnitView_AI_General.GridPoint>();
        List<CB_UnitView_AI_General.GridPoint> openSet = new List<CB_UnitView_AI_General.GridPoint>();
        // GridPoint is a struct, so these collections match keys by value equality of pos.
        Dictionary<CB_UnitView_AI_General.GridPoint, CB_UnitView_AI_General.GridPoint> cameFrom = new Dictionary<CB_UnitView_AI_General.GridPoint, CB_UnitView_AI_General.GridPoint>();
        Dictionary<CB_UnitView_AI_General.GridPoint, float> g_score = new Dictionary<CB_UnitView_AI_General.GridPoint, float>();
        Dictionary<CB_UnitView_AI_General.GridPoint, float> h_score = new Dictionary<CB_UnitView_AI_General.GridPoint, float>();
        Dictionary<CB_UnitView_AI_General.GridPoint, float> f_score = new Dictionary<CB_UnitView_AI_General.GridPoint, float>();
        CB_UnitView_AI_General.GridPoint startPoint = new CB_UnitView_AI_General.GridPoint(this.unitObject.m_position);
        CB_UnitView_AI_General.GridPoint goalPoint = new CB_UnitView_AI_General.GridPoint(target.m_position);
        openSet.Add(startPoint);
        g_score[startPoint] = 0f;
        h_score[startPoint] = this.h(cameFrom, startPoint, startPoint, goalPoint);
        f_score[startPoint] = h_score[startPoint];
        int loopcount = MaxInteration;
        while (openSet.Count > 0)
        {
            // Post-decrement check lets MaxInteration + 1 expansions run before giving up (250
            // allows 251).
            int num = loopcount;
            loopcount = num - 1;
            if (num < 0)
            {
                Debug.Log("Path Finding Interation: Too Much");
                break;
            }
            // Linear scan for the lowest f_score in the open set; ties keep the earliest entry.
            CB_UnitView_AI_General.GridPoint bestNode = goalPoint;
            float bestNode_score = float.MaxValue;
            for (int j = 0; j < openSet.Count; j++)
            {
                if (f_score[openSet[j]] < bestNode_score)
                {
                    bestNode_score = f_score[openSet[j]];
                    bestNode = openSet[j];
                }
            }
            // Yields a frame on every third iteration so long searches spread over frames.
            if (loopcount % 3 == 0)
            {
                yield return 0;
            }
            // Debug-only: draws the current best path as red spheres and pauses 0.2 s per step.
            if (CB_UnitView_AI_General.tooglePathFindingStep)
            {
                for (int k = 0; k < this.gos.Count; k++)
                {
                    UnityEngine.Object.Destroy(this.gos[k]);
                }
                this.gos.Clear();
                List<CB_UnitView_AI_General.GridPoint> re = this.reconstructPath(cameFrom, new List<CB_UnitView_AI_General.GridPoint>
                {
                    bestNode
                });
                for (int l = 0; l < re.Count; l++)
                {
                    GameObject go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    go.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    go.transform.position = re[l].pos.ToVector3() + new Vector3(0f, 0.2f, 0f);
                    go.GetComponent<MeshRenderer>().material.color = new Color(1f, 0f, 0f);
                    this.gos.Add(go);
                }
                yield return new WaitForSeconds(0.2f);
            }
            // The goal is any node passing check, not the target's own cell, so the search stops
            // at a stand-off position.
            if (check(this.unitObject, target, bestNode.pos, leastDistance))
            {
                output.Path = this.reconstructPath(cameFrom, new List<CB_UnitView_AI_General.GridPoint>
                {
                    bestNode
                });
                yield break;
            }
            openSet.Remove(bestNode);
            closeSet.Add(bestNode);
            foreach (CB_UnitView_AI_General.GridPoint neigbour in this.NearByNode(bestNode, moveDistance))
            {
                if (!closeSet.Contains(neigbour))
                {
                    // Edge cost is the straight-line distance between the two nodes.
                    float tentative_g_score = g_score[bestNode] + (bestNode.pos - neigbour.pos).magnitude.unit;
                    bool flag = false;
                    if (!g_score.ContainsKey(neigbour))
                    {
                        g_score[neigbour] = (neigbour.pos - startPoint.pos).magnitude.unit;
                    }
                    if (!openSet.Contains(neigbour))
                    {
                        openSet.Add(neigbour);
                        flag = true;
                    }
                    else if (tentative_g_score < g_score[neigbour])
                    {
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                    }
                    if (flag)
                    {
                        // cameFrom is updated before h is called, so h sees the path that now runs
                        // through bestNode.
                        cameFrom[neigbour] = bestNode;
                        g_score[neigbour] = tentative_g_score;
                        h_score[neigbour] = this.h(cameFrom, bestNode, neigbour, goalPoint);
                        f_score[neigbour] = g_score[neigbour] + h_score[neigbour];
                    }
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// Walks predecessors recursively, inserting each at the front of current, and returns that
    /// same list once a node with no predecessor is reached.
    /// </summary>
    private List<CB_UnitView_AI_General.GridPoint> reconstructPath(Dictionary<CB_UnitView_AI_General.GridPoint, CB_UnitView_AI_General.GridPoint> camefrom, List<CB_UnitView_AI_General.GridPoint> current)
    {
        if (camefrom.ContainsKey(current[0]))
        {
            current.Insert(0, camefrom[current[0]]);
            return this.reconstructPath(camefrom, current);
        }
        return current;
    }

    /// <summary>
    /// Number of predecessor links back to the root: for start→a→b it returns 2 for b.
    /// </summary>
    private int pathDepth(Dictionary<CB_UnitView_AI_General.GridPoint, CB_UnitView_AI_General.GridPoint> camefrom, CB_UnitView_AI_General.GridPoint from)
    {
        if (camefrom.ContainsKey(from))
        {
            return 1 + this.pathDepth(camefrom, camefrom[from]);
        }
        return 0;
    }

    /// <summary>
    /// Estimate for start uses the Manhattan distance to goal, minus the node count of start's path
    /// and the length of that path's first hop: 2 × (10 + |dx| + |dy| − nodes − firstHop). Example:
    /// dx 4, dy 3, 3 nodes, first hop 1.5 gives 2 × (10 + 7 − 3 − 1.5) = 25; the start alone gives
    /// 2 × (9 + |dx| + |dy|).
    /// </summary>
    private float h(Dictionary<CB_UnitView_AI_General.GridPoint, CB_UnitView_AI_General.GridPoint> camefrom, CB_UnitView_AI_General.GridPoint from, CB_UnitView_AI_General.GridPoint start, CB_UnitView_AI_General.GridPoint goal)
    {
        List<CB_UnitView_AI_General.GridPoint> list = this.reconstructPath(camefrom, new List<CB_UnitView_AI_General.GridPoint>
        {
            start
        });
        int num = list.Count;
        float num2 = 0f;
        if (list.Count >= 2)
        {
            num2 = (list[0].pos - list[1].pos).magnitude.unit;
        }
        float num3 = 10f + Mathf.Abs(goal.pos.x.unit - start.pos.x.unit) + Mathf.Abs(goal.pos.y.unit - start.pos.y.unit) - num - num2;
        return 2f * num3;
    }

    /// <summary>
    /// Candidate points within searchRadius of x, dropping any where the unit would collide or
    /// where a unit crosses the straight line from x under ENEMY pass-blocking.
    /// </summary>
    private CB_UnitView_AI_General.GridPoint[] NearByNode(CB_UnitView_AI_General.GridPoint x, float searchRadius)
    {
        List<CB_UnitView_AI_General.GridPoint> list = new List<CB_UnitView_AI_General.GridPoint>();
        CGridVector[] allPoints = CSingleton<CBS_Manager>.Instance.m_fieldMarker.GetAllPoints(x.pos, this.unitObject.m_radius, new CGridUnit(searchRadius));
        for (int i = 0; i < allPoints.Length; i++)
        {
            CB_UnitView_AI_General.GridPoint gridPoint = new CB_UnitView_AI_General.GridPoint(allPoints[i]);
            if (!CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(this.unitObject.m_id, gridPoint.pos, this.unitObject.m_radius.unit, true, false) && !CSingleton<CB_Manager>.Instance.Collision.AnyUnitCrossLine(this.unitObject.m_id, x.pos, gridPoint.pos, CB_Manager.CB_Manager_Collision.EUnitPassBlockMode.ENEMY))
            {
                list.Add(gridPoint);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Static debug switch shared by all AI views; when true, searches draw spheres and slow down.
    /// </summary>
    public static bool tooglePathFindingStep = false;

    private struct GridPoint
    {
        public GridPoint(CGridVector vec)
        {
            this.pos = vec;
        }

        public CGridVector pos;
    }

    /// <summary>
    /// Path positions after the start point, or null when none.
    /// </summary>
    protected class GetTraceTargetTargetResult
    {
        public List<CGridVector> Path;
    }

    private class GetTraceTargetTargetInnerResult
    {
        public List<CB_UnitView_AI_General.GridPoint> Path;
    }

    /// <summary>
    /// Decides whether standing at posistion counts as having reached target for the given
    /// leastDistance.
    /// </summary>
    protected delegate bool DTraceTargetCheck(CB_UnitObject unit, CB_UnitObject target, CGridVector posistion, CGridUnit leastDistance);
}
