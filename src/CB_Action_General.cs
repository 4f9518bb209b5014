/*
 * Base for battle actions configured by the param object in actionData. SetUp reads the "Area" and
 * "Buff" entries. Valid checks a planned action node against reach, move range and blocking, and
 * GetTarget selects hit units by area shape; both read areaInfo, which ReadAreaInfo fills when
 * SetUp runs, and GetTarget returns an empty list until that has happened. Action runs a
 * subclass's OnAction between queue steps kept in the static CB_Coroutine_Utility state: a BEFORE
 * step that waits on QueueSet, then the body, then an AFTER step that resets every unit view.
 * Subclasses record hits with SaveDamageInfo, apply buffs with AttachBuff and play visuals with
 * DoAnimation, which reads the collected damage map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxriTro;
using IxriTro.Discription.Standard;
using UnityEngine;
using CMath;

public abstract class CB_Action_General : CB_Action
{
    /// <summary>
    /// Local mirror of CB_Coroutine_Utility.EActionPhase, converted in both directions by
    /// QueuePhase.
    /// </summary>
    public enum EQueuePhase
    {
        BEFORE,
        ACTION,
        AFTER,
    }

    private bool _simulation;
    /// <summary>
    /// False from the start of Action until its last step; WaitQueueSet, queued in the BEFORE
    /// phase, polls it.
    /// </summary>
    private bool QueueSet;
    /// <summary>
    /// Set only by ReadAreaInfo once an "Area" entry was read; GetTarget returns empty lists while
    /// it is false.
    /// </summary>
    private bool AreaInfoReadFinish;

    /// <summary>
    /// Shape settings read by ReadAreaInfo: circleInfo serves CIRCLE and SINGLE areas, lineInfo
    /// serves LINE areas.
    /// </summary>
    private CCircleInfo circleInfo;
    private CLineInfo lineInfo;
    private CAreaInfo areaInfo;

    /// <summary>
    /// Array of buff entries read by ReadBuff; AttachBuff parses it again on every call.
    /// </summary>
    private CSON buffParam;

    /// <summary>
    /// Damage entries collected per unit id. The map is cleared at the start of each Action run.
    /// </summary>
    private Dictionary<int, List<CB_DamageInfo>> unitDamageInfo = new Dictionary<int, List<CB_DamageInfo>>();

    #region Virtual

    /// <summary>
    /// Parses Area.Type into CAreaInfo.EAreaType and picks a node-view asset id per shape; an
    /// unparseable or unlisted type falls back to the circle view.
    /// </summary>
    protected override string actionNodeViewID
    {
        get
        {
            CSON areaInfoCSON = this.actionData.m_param.GetObject("Area");
            CAreaInfo.EAreaType type = CAreaInfo.EAreaType.NONE;
            if (CEnumHelper.TryParse(areaInfoCSON.GetString("Type", string.Empty), out type))
            {
                switch (type)
                {
                    case CAreaInfo.EAreaType.CIRCLE: return "_anv_circle";
                    case CAreaInfo.EAreaType.LINE: return "_anv_line";
                    case CAreaInfo.EAreaType.SINGLE: return "_anv_single";
                }
            }
            return "_anv_circle";
        }
    }

    /// <summary>
    /// An explicit "AnvID" param overrides the area-derived id; the asset is instantiated and its
    /// CB_ActionNodeView component is set up with this action before being returned.
    /// </summary>
    public override CB_ActionNodeView CreateActionNodeView()
    {
        string anvID = this.actionNodeViewID;
        if (this.actionData.m_param.ContainsKey("AnvID"))
        {
            anvID = this.actionData.m_param["AnvID"].String;
        }
        GameObject prefab = CAssetLoader.GetAsset<GameObject>(anvID);
        prefab = UnityEngine.Object.Instantiate(prefab);
        CB_ActionNodeView view = prefab.GetComponent<CB_ActionNodeView>();
        view.SetUp(this);
        return view;
    }

    /// <summary>
    /// This method might be overide by inherit class.
    /// </summary>
    /// <returns>-1 indicates will not affect subsequent action timing.(Animation will replace this)</returns>
    public override int SPCost()
    {
        // EffectOnSelf adds this value to the unit's delay only when it is zero or more.
        return this.actionData.m_SP;
    }

    /// <summary>
    /// Area info is read before buffs; Valid, GetTarget and AttachBuff depend on the fields these
    /// calls fill.
    /// </summary>
    public override void SetUp()
    {
        this.ReadAreaInfo();
        this.ReadBuff();
    }

    /// <summary>
    /// This method might be overide by inherit class.
    /// </summary>
    /// <returns>The description.</returns>
    public override int Description(CB_UnitObject self, CB_TurnData actionNode)
    {
        // Reads the "Effect" object into effect info and returns the damage figure self.GetDamage
        // computes for it.
        CActionEffectInfo effect = CActionReader.ReadActionEffectInfo(this.actionData.m_param.GetObject("Effect"));
        return self.GetDamage(effect).damage;
    }

    public override bool m_SimulationMode
    {
        get
        {
            return this._simulation;
        }
        set
        {
            this._simulation = value;
        }
    }

    /// <summary>
    /// Applies the action to the acting unit: facing, delay and position.
    /// </summary>
    public override void EffectOnSelf(CB_UnitObject self, CB_ActionNode actionNode)
    {
        // Facing is first turned toward the move end, then overridden toward the action position
        // whenever that differs from the start, so the action position wins. Example: start (0,0),
        // end (2,0), action (2,3) ends facing from (0,0) toward (2,3).
        if (actionNode.m_posUnitStart != actionNode.m_posUnitEnd)
        {
            self.m_rotation = CRotation.LookAt(actionNode.m_posUnitStart, actionNode.m_posUnitEnd);
        }
        if (actionNode.m_posUnitStart != actionNode.m_actionPosition)
        {
            self.m_rotation = CRotation.LookAt(actionNode.m_posUnitStart, actionNode.m_actionPosition);
        }
        // A negative cost leaves the delay as it is; otherwise the unit is placed at the delay
        // tail at current delay plus cost, e.g. delay 10 and cost 4 give 14.
        int spCost = this.SPCost();
        if (spCost >= 0)
        {
            self.m_delay.SetToDelayTail(self.m_delay.m_delay + spCost);
        }
        // The unit ends at the move end whether or not it turned.
        self.m_position = actionNode.m_posUnitEnd;
    }

    #endregion

    #region ActionQueue

    /// <summary>
    /// Wraps the static CB_Coroutine_Utility.ActionPhase, so every action shares one phase value;
    /// values other than BEFORE and ACTION read and write as AFTER.
    /// </summary>
    protected EQueuePhase QueuePhase
    {
        get
        {
            switch (CB_Coroutine_Utility.ActionPhase)
            {
                case CB_Coroutine_Utility.EActionPhase.BEFORE: return EQueuePhase.BEFORE;
                case CB_Coroutine_Utility.EActionPhase.ACTION: return EQueuePhase.ACTION;
                case CB_Coroutine_Utility.EActionPhase.AFTER:
                default: return EQueuePhase.AFTER;
            }
        }
        set
        {
            switch (value)
            {
                case EQueuePhase.BEFORE: CB_Coroutine_Utility.ActionPhase = CB_Coroutine_Utility.EActionPhase.BEFORE; break;
                case EQueuePhase.ACTION: CB_Coroutine_Utility.ActionPhase = CB_Coroutine_Utility.EActionPhase.ACTION; break;
                case EQueuePhase.AFTER:
                default: CB_Coroutine_Utility.ActionPhase = CB_Coroutine_Utility.EActionPhase.AFTER; break;
            }
        }
    }

    /// <summary>
    /// Static sub-action counter shared through CB_Coroutine_Utility; Action and AttachBuff
    /// increment it before each queued step or buff entry.
    /// </summary>
    protected int QueueSubAction
    {
        get { return CB_Coroutine_Utility.SubAction; }
        set { CB_Coroutine_Utility.SubAction = value; }
    }

    /// <summary>
    /// Hands the routine to CB_Coroutine_Utility.Next; Action sets the phase and sub-action before
    /// each call.
    /// </summary>
    protected void QueueNext(IEnumerator next)
    {
        CB_Coroutine_Utility.Next(next);
    }

    /// <summary>
    /// Keeps yielding until QueueSet turns true, which happens only when Action finishes, so the
    /// routine queued in the BEFORE phase does not finish before the action body has run.
    /// </summary>
    private IEnumerator WaitQueueSet()
    {
        while (!this.QueueSet)
        {
            yield return 0;
        }
    }

    public override IEnumerator Action(CB_UnitObject self, CB_ActionNode actionNode)
    {
        // Resets per-run state so a flag or damage from an earlier run of this instance is not
        // reused.
        this.QueueSet = false;
        this.unitDamageInfo.Clear();

        // Counts action runs in the shared utility state.
        CB_Coroutine_Utility.ActionNumber++;

        // BEFORE step: a waiter on QueueSet, queued under its own sub-action number.
        this.QueuePhase = EQueuePhase.BEFORE;
        this.QueueSubAction++;
        this.QueueNext(this.WaitQueueSet());

        // A further sub-action number is taken for the body run by OnAction.
        this.QueueSubAction++;

        // OnAction is wrapped by StartSeamlessCoroutine and stepped here, forwarding every yielded
        // value, so this coroutine ends only after the body does.
        IEnumerator actionCor = CB_Coroutine.StartSeamlessCoroutine(this.OnAction(self, actionNode));
        while (actionCor.MoveNext())
        {
            yield return actionCor.Current;
        }

        // AFTER step: queues a reset of every active unit's view to the turn data's Clone() taken
        // after the body has run.
        this.QueuePhase = EQueuePhase.AFTER;
        this.QueueSubAction++;
        this.QueueNext(this.ResetAllUnitState(CSingleton<CB_Manager>.Instance.m_currentTurnData.Clone()));

        // Set last, letting the BEFORE waiter complete.
        this.QueueSet = true;
    }

    /// <summary>
    /// Subclass body; it may record hits with SaveDamageInfo, call AttachBuff and play DoAnimation,
    /// which read state set up by SetUp or Action.
    /// </summary>
    public abstract IEnumerator OnAction(CB_UnitObject self, CB_ActionNode actionNode);

    #endregion

    #region Validation

    /// <summary>
    /// Checks reach, move range and blocking for the node; SINGLE areas validate their first target
    /// id, other shapes validate the destination and paths.
    /// </summary>
    public override bool Valid(CB_UnitObject self, CB_ActionNode actionNode)
    {
        // Reach limits come from the area info and depend on the unit's radius.
        CGridUnit maxDist = this.areaInfo.GetMaxActionDistance(self.m_radius);
        CGridUnit minDist = this.areaInfo.GetMinActionDistance(self.m_radius);

        // For area shapes the action position must lie between minDist and maxDist of the move
        // end, both bounds inclusive.
        if (this.areaInfo.areaType != CAreaInfo.EAreaType.SINGLE)
        {
            if (CGridVector.Distance(actionNode.m_actionPosition, actionNode.m_posUnitEnd) > maxDist)
            {
                return false;
            }
            if (CGridVector.Distance(actionNode.m_actionPosition, actionNode.m_posUnitEnd) < minDist)
            {
                return false;
            }
        }
       

        // Move range defaults to the unit's MoveDistance status; a positive area moveDistance
        // replaces it. Example: status 5 and area 3 allow 3; area 0 keeps 5; area 8 allows 8 even
        // above the status.
        CGridUnit moveDistance = self.GetStatus("MoveDistance").GridUnit;
        if (this.areaInfo.moveDistance > CGridUnit.zero)
        {
            moveDistance = this.areaInfo.moveDistance;
        }

        if (CGridVector.Distance(actionNode.m_posUnitEnd, actionNode.m_posUnitStart) > moveDistance)
        {
            return false;
        }

        // SINGLE areas judge only the first listed target id; an empty list fails.
        if (this.areaInfo.areaType == CAreaInfo.EAreaType.SINGLE)
        {
            if (actionNode.m_TargetUnitIds.Count > 0)
            {
                CB_UnitObject targetUnit = CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(actionNode.m_TargetUnitIds[0]);
                if (targetUnit == null)
                {
                    return false;
                }
                EB_Team team = targetUnit.m_team;
                if (!this.CrossTargetValidation(self, actionNode))
                {
                    return false;
                }

                // The reach circles are centred on the move end.
                CCollision2D_Circle c = new CCollision2D_Circle(actionNode.m_posUnitEnd, maxDist);
                CCollision2D_Circle c2 = new CCollision2D_Circle(actionNode.m_posUnitEnd, minDist);

                // The target's shape must touch the maxDist circle around the move end.
                if (!c.Overlap(CGridVector.zero, CRotation.zero, targetUnit.m_position, targetUnit.m_radius))
                {
                    return false;
                }

                // With a positive minDist the target also fails when c2.Inscribe reports it for
                // the inner circle; a zero or negative minDist skips this test.
                if (minDist.unit > 0 && c2.Inscribe(CGridVector.zero, CRotation.zero, targetUnit.m_position, targetUnit.m_radius))
                {
                    return false;
                }

                // Team rule: ALLY and ENEMY compare teams, SELF needs the target to be the actor,
                // ALL accepts anyone, and the NO_SELF variants exclude the actor; any other target
                // type falls through to false.
                if ((team == self.m_team && this.areaInfo.targetType == CAreaInfo.ETargetType.ALLY) ||
                    (team != self.m_team && this.areaInfo.targetType == CAreaInfo.ETargetType.ENEMY) ||
                    (actionNode.m_TargetUnitIds[0] == self.m_id && this.areaInfo.targetType == CAreaInfo.ETargetType.SELF) ||
                    (this.areaInfo.targetType == CAreaInfo.ETargetType.ALL)||
                    (this.areaInfo.targetType == CAreaInfo.ETargetType.ALL_NO_SELF && actionNode.m_TargetUnitIds[0] != self.m_id) ||
                    (this.areaInfo.targetType == CAreaInfo.ETargetType.ALLY_NO_SELF && actionNode.m_TargetUnitIds[0] != self.m_id && team == self.m_team))
                {
                    return true;
                }
            }
            return false;
        }
        
        // When the unit moves, its path from start to end must also pass the move-block check;
        // standing still needs only the destination and action-line checks.
        if (actionNode.m_posUnitStart != actionNode.m_posUnitEnd)
        {
            if (!this.BasicLocationValidation(self, actionNode.m_posUnitEnd, this.areaInfo.locationBlock) ||
                !this.CrossTargetValidation(self, actionNode) ||
                !this.MoveLocationValidation(self, actionNode))
            {
                return false;
            }
            return true;
        }

        if (!this.BasicLocationValidation(self, actionNode.m_posUnitEnd, this.areaInfo.locationBlock) ||
             !this.CrossTargetValidation(self, actionNode))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks the line from the move end to the action position for blocking units under the area's
    /// actionBlock; NONE and any unlisted value pass. SINGLE areas pass their target ids to the
    /// collision query, other shapes use the overload without ids.
    /// </summary>
    public bool CrossTargetValidation(CB_UnitObject unit, CB_ActionNode actionNode)
    {
        if (this.areaInfo.areaType == CAreaInfo.EAreaType.SINGLE)
        {
            int[] targetUnitIds = actionNode.m_TargetUnitIds.ToArray();
            switch (this.areaInfo.actionBlock)
            {
                case CAreaInfo.EActionBlock.NONE: return true;
                case CAreaInfo.EActionBlock.ALL:
                    return !CSingleton<CB_Manager>.Instance.Collision.AnyUnitCrossLine(unit.m_id, targetUnitIds, actionNode.m_posUnitEnd, actionNode.m_actionPosition, CB_Manager.CB_Manager_Collision.EUnitPassBlockMode.ALL);
                case CAreaInfo.EActionBlock.ENEMY:
                    return !CSingleton<CB_Manager>.Instance.Collision.AnyUnitCrossLine(unit.m_id, targetUnitIds, actionNode.m_posUnitEnd, actionNode.m_actionPosition, CB_Manager.CB_Manager_Collision.EUnitPassBlockMode.ENEMY);
            }
            return true;
        }

        switch (this.areaInfo.actionBlock)
        {
            case CAreaInfo.EActionBlock.NONE: return true;
            case CAreaInfo.EActionBlock.ALL:
                return !CSingleton<CB_Manager>.Instance.Collision.AnyUnitCrossLine(unit.m_id, actionNode.m_posUnitEnd, actionNode.m_actionPosition, CB_Manager.CB_Manager_Collision.EUnitPassBlockMode.ALL);
            case CAreaInfo.EActionBlock.ENEMY:
                return !CSingleton<CB_Manager>.Instance.Collision.AnyUnitCrossLine(unit.m_id, actionNode.m_posUnitEnd, actionNode.m_actionPosition, CB_Manager.CB_Manager_Collision.EUnitPassBlockMode.ENEMY);
        }
        return true;
    }

    /// <summary>
    /// A negative unit radius or a NONE block type skips the check; otherwise the location fails
    /// when the collision query reports an overlap there, with the last argument true only for
    /// ENEMY blocking.
    /// </summary>
    public bool BasicLocationValidation(CB_UnitObject unit, CGridVector location, CAreaInfo.ELocationBlock blockType)
    {
        if (unit.m_radius.unit < 0)
        {
            return true;
        }
        if (blockType == CAreaInfo.ELocationBlock.NONE)
        {
            return true;
        }
        //Check is action location clear.
        bool collide = CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(unit.m_id,  location, unit.m_radius.unit, false, blockType == CAreaInfo.ELocationBlock.ENEMY ? true:false);
        if (collide)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks the start-to-end path: NONE passes, ALL blocks on any unit crossing, and every other
    /// value uses the ENEMY mode.
    /// </summary>
    public bool MoveLocationValidation(CB_UnitObject unit, CB_ActionNode actionNode)
    {
        if (this.areaInfo.moveBlock == CAreaInfo.EMoveBlock.NONE)
        {
            return true;
        }
        //Check through line
        CB_Manager.CB_Manager_Collision.EUnitPassBlockMode mode = CB_Manager.CB_Manager_Collision.EUnitPassBlockMode.ENEMY;
        if (this.areaInfo.moveBlock == CAreaInfo.EMoveBlock.ALL)
        {
            mode = CB_Manager.CB_Manager_Collision.EUnitPassBlockMode.ALL;
        }
        bool unitsInsidePath = CSingleton<CB_Manager>.Instance.Collision.AnyUnitCrossLine(unit.m_id, actionNode.m_posUnitStart, actionNode.m_posUnitEnd, mode);
        if (unitsInsidePath)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Get the target.
    /// </summary>
    /// <returns>To get the target of this action. Please call this after this action in validate.</returns>
    /// <param name="self">Self.</param>
    /// <param name="actionNode">Action node.</param>
    public override List<CB_UnitObject> GetTarget(CB_UnitObject self, CB_ActionNode actionNode)
    {
        // Area fields are passed by ref into the shape helpers; unlisted types, or an action whose
        // area info was never read, give an empty list.
        if (this.AreaInfoReadFinish)
        {
            switch (this.areaInfo.areaType)
            {
                case CAreaInfo.EAreaType.CIRCLE: return this.GetStandardCircleHitTarget(self, actionNode, ref this.circleInfo, ref this.areaInfo);
                case CAreaInfo.EAreaType.LINE: return this.GetStandardLineHitTarget(self, actionNode, ref this.lineInfo, ref this.areaInfo);
                case CAreaInfo.EAreaType.SINGLE: return GetStandardCircleSingleTarget(self, actionNode, ref this.circleInfo, ref this.areaInfo);
            }

            return new List<CB_UnitObject>();
        }

        return new List<CB_UnitObject>();
    }

    #endregion

    #region AttackInfo

    /// <summary>
    /// Does nothing without an "Area" entry, leaving AreaInfoReadFinish false. SINGLE areas read
    /// circle info too, whose radius GetStandardCircleSingleTarget uses around each target; line
    /// info is filled in place through ref.
    /// </summary>
    protected void ReadAreaInfo()
    {
        if (this.actionData.m_param.ContainsKey("Area"))
        {
            CSON areaParam = this.actionData.m_param.GetObject("Area");

            this.areaInfo = CActionReader.ReadAreaInfo(areaParam);

            switch (this.areaInfo.areaType)
            {
                case CAreaInfo.EAreaType.CIRCLE: this.circleInfo = CActionReader.ReadCircleInfo(areaParam); break;
                case CAreaInfo.EAreaType.LINE: CActionReader.ReadLineInfo(ref this.lineInfo, areaParam); break;
                case CAreaInfo.EAreaType.SINGLE: this.circleInfo = CActionReader.ReadCircleInfo(areaParam); break;
            }

            this.AreaInfoReadFinish = true;
        }
    }

    /// <summary>
    /// Per-unit hit test supplied by each shape helper.
    /// </summary>
    private delegate bool DCollisionFilter(CB_UnitObject self, CB_UnitObject target, CB_ActionNode actionNode);

    /// <summary>
    /// Shared target scan: SELF returns just the actor with no hit test; other types walk the
    /// active targetable units and keep those passing the team rule and then the hit test. A null
    /// filter yields an empty list, and ALL may include the actor when its shape is hit.
    /// </summary>
    private List<CB_UnitObject> _getStandardHitTarget(CB_UnitObject self, CB_ActionNode actionNode, DCollisionFilter collisionFilter, ref CAreaInfo areaInfo)
    {
        List<CB_UnitObject> list = new List<CB_UnitObject>();

        if (areaInfo.targetType == CAreaInfo.ETargetType.SELF)
        {
            list.Add(self);
            return list;
        }

        CGridUnit maxDist = CGridUnit.MaxValue;
        foreach (CB_UnitObject objt in CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits)
        {
            CB_UnitObject obj = objt;
            if (areaInfo.targetType == CAreaInfo.ETargetType.ALL ||
                       (areaInfo.targetType == CAreaInfo.ETargetType.ENEMY && obj.m_team != self.m_team) ||
                       (areaInfo.targetType == CAreaInfo.ETargetType.ALLY && obj.m_team == self.m_team) ||
                       (areaInfo.targetType == CAreaInfo.ETargetType.ALL_NO_SELF && obj.m_id != self.m_id) ||
                       (areaInfo.targetType == CAreaInfo.ETargetType.ALLY_NO_SELF && obj.m_id != self.m_id && obj.m_team == self.m_team))
            {
                if (collisionFilter != null && collisionFilter(self, obj, actionNode))
                {                             
                    list.Add(obj);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// For each listed id that resolves to a unit, adds units whose shapes overlap a circle of
    /// circleInfo's radius centred on that unit, then the unit itself even when the team rule or
    /// overlap test left it out. IndexOf keeps each unit once, so ids [4, 4] or overlapping circles
    /// add no duplicates.
    /// </summary>
    protected List<CB_UnitObject> GetStandardCircleSingleTarget(CB_UnitObject self, CB_ActionNode actionNode, ref CCircleInfo circleInfo, ref CAreaInfo areaInfo)
    {
        List<CB_UnitObject> list = new List<CB_UnitObject>();
        for(int i = 0 ; i < actionNode.m_TargetUnitIds.Count ; i ++ )
        {
            CB_UnitObject target = CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(actionNode.m_TargetUnitIds[i]);
            if(target != null)
            {
                // The circle is built without a centre; the target's position is given at each
                // Overlap call.
                CCollision2D_Circle collider = new CCollision2D_Circle(circleInfo.GetRadius());
                List<CB_UnitObject> hitUnits = this._getStandardHitTarget(self, actionNode, delegate (CB_UnitObject s, CB_UnitObject t, CB_ActionNode an)
                                                                          {
                                                                              return collider.Overlap(target.m_position, CRotation.zero, t.m_position, t.m_radius);
                                                                          }, ref areaInfo);
                for(int j = 0 ; j < hitUnits.Count ; j ++ )
                {
                    if(list.IndexOf(hitUnits[j]) < 0)
                    {
                        list.Add(hitUnits[j]);
                    }
                }
                if(list.IndexOf(target) < 0)
                {
                    list.Add(target);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Hits every unit passing the team rule whose shape overlaps a circle of circleInfo's radius
    /// centred on the action position.
    /// </summary>
    protected List<CB_UnitObject> GetStandardCircleHitTarget(CB_UnitObject self, CB_ActionNode actionNode, ref CCircleInfo circleInfo, ref CAreaInfo areaInfo)
    {
        CCollision2D_Circle collider = new CCollision2D_Circle(circleInfo.GetRadius());
        return this._getStandardHitTarget(self, actionNode, delegate (CB_UnitObject s, CB_UnitObject t, CB_ActionNode an)
                                          {
                                              return collider.Overlap(an.m_actionPosition, CRotation.zero, t.m_position, t.m_radius);
                                          }, ref areaInfo);
    }

    protected List<CB_UnitObject> GetStandardLineHitTarget(CB_UnitObject self, CB_ActionNode actionNode, ref CLineInfo lineInfo, ref CAreaInfo areaInfo)
    {

        // The box gets half the length as its second size and a local offset of half the length
        // along x; for length 6 that is 3 and offset (3, 0).
        CCollision2D_OBB collider = new CCollision2D_OBB(lineInfo.width, lineInfo.length / 2.0f, new CGridVector(lineInfo.length / 2.0f, CGridUnit.zero), CRotation.zero);
        // Heading of the node's direction in radians, e.g. direction (0, 1) gives π/2; each test
        // places the box at the action position rotated by it.
        float radiant = Mathf.Atan2(actionNode.m_direction.y.unit, actionNode.m_direction.x.unit);
        return this._getStandardHitTarget(self, actionNode, delegate (CB_UnitObject s, CB_UnitObject t, CB_ActionNode an)
                                          {
                                              return collider.Overlap(an.m_actionPosition, CRotation.FromRadian(radiant), t.m_position, t.m_radius);
                                          }, ref areaInfo);
    }

    #endregion

    #region BuffInfo

    protected void ReadBuff()
    {
        // Buff entries are kept as a raw array and parsed each time AttachBuff runs.
        this.buffParam = this.actionData.m_param.GetArray("Buff");
    }

    /// <summary>
    /// Applies every buff entry whose timing equals the given one.
    /// </summary>
    protected void AttachBuff(CBuffDescData.BuffTiming timing, CB_UnitObject self, List<CB_UnitObject> target, CB_ActionNode actionNode)
    {
        for (int i = 0; i < this.buffParam.Count; ++i)
        {
            // The shared sub-action counter advances once per entry, including entries skipped for
            // timing, so the count does not depend on the timing.
            CB_Coroutine_Utility.SubAction++;
            CSON eachBuffParam = this.buffParam[i].Object;
            CBuffDescData buffData = CActionReader.ReadBuffDescData(eachBuffParam);
            if (buffData.time != timing)
            {
                continue;
            }
            // The action node is serialised into the buff's params before it is attached.
            buffData.param.AddCSON(CSON.ToCSON<CB_ActionNode>(actionNode));
            // Entries with an empty type attach nothing.
            if (!string.IsNullOrEmpty(buffData.type))
            {
                if (buffData.target == CBuffDescData.Target.SELF)
                {
                    self.AttachBuff(self, buffData.type, buffData.param);
                }
                else if (buffData.target == CBuffDescData.Target.TARGET)
                {
                    // TARGET uses the given list and does nothing when it is null.
                    if (target != null)
                    {
                        for (int j = 0; j < target.Count; j++)
                        {                        
                            target[j].AttachBuff(self, buffData.type, buffData.param);
                        }
                    }
                }
                else if (buffData.target == CBuffDescData.Target.ENEMY)
                {
                    // ENEMY goes to every active targetable unit on another team; ALLY below
                    // includes the actor itself.
                    CB_UnitObject[] tar = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
                    foreach (CB_UnitObject u in tar)
                    {
                        if (u.m_team != self.m_team)
                        {
                            u.AttachBuff(self, buffData.type, buffData.param);
                        }
                    }
                }
                else if (buffData.target == CBuffDescData.Target.ALLY)
                {
                    CB_UnitObject[] tar = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
                    foreach (CB_UnitObject u in tar)
                    {
                        if (u.m_team == self.m_team)
                        {
                            u.AttachBuff(self, buffData.type, buffData.param);
                        }
                    }
                }

            }
        }
    }
    #endregion
    #region Animation

    /// <summary>
    /// dictionary <unitId , List<Damage>>
    /// All attack on one unit during action.
    /// Prepare in the OnAction
    /// </summary>
    protected void SaveDamageInfo(int unitid, CB_DamageInfo di)
    {
        // Creates the list for a unit on first use, so several hits on one unit are kept in the
        // order they were saved.
        if(!this.unitDamageInfo.ContainsKey(unitid))
        {
            this.unitDamageInfo[unitid] = new List<CB_DamageInfo>();
        }
        this.unitDamageInfo[unitid].Add(di);
    }

    /// <summary>
    /// Do the animation.
    /// </summary>
    /// <returns>The animation.</returns>
    /// <param name="unitId">Unit id.</param>
    /// <param name="targetIds">Target ids.</param>
    /// <param name="actionNode">Action node.</param>
    /// <param name="before">Before.</param>
    /// <param name="after">After.</param>
    protected IEnumerator DoAnimation(int unitId, List<int> targetIds, CB_ActionNode actionNode, CB_TurnData before, CB_TurnData after)
    {
        // Snaps views to the before state, plays the configured animation, then snaps views to the
        // after state. Without an "Animation" entry, asset or CB_ActionAnimation component the
        // middle stage is skipped and the views jump to the after state.
        IEnumerator resetcor_before = CB_Coroutine.StartSeamlessCoroutine(
                                             this.ResetUnitState(unitId, targetIds, before));
        while (resetcor_before.MoveNext())
        {
            yield return resetcor_before.Current;
        }

        CB_UnitObject unit = before.m_worldData.GetUnitObject(unitId);
        if(this.actionData.m_param.ContainsKey("Animation"))
        {
            CSON anicson = this.actionData.m_param.GetObject("Animation");
            CB_AnimationData aad = CActionReader.ReadActionAnimationData(anicson);
            GameObject go = aad.AnimationAsset;
            if(go != null)
            {
                GameObject animGO = UnityEngine.Object.Instantiate(go);
                CB_ActionAnimation aa = animGO.GetComponent<CB_ActionAnimation>();
                if (aa != null)
                {
                    // The animation receives the damage map built by SaveDamageInfo during this
                    // run.
                    IEnumerator aacor = CB_Coroutine.StartSeamlessCoroutine(
                        aa.DoAnimation(unitId, targetIds, this.unitDamageInfo, actionNode, before, after));
                    while (aacor.MoveNext())
                    {
                        yield return aacor.Current;
                    }
                }
            }
        }

        IEnumerator resetcor = CB_Coroutine.StartSeamlessCoroutine(
                                   this.ResetUnitState(unitId, targetIds, after));
        while (resetcor.MoveNext())
        {
            yield return resetcor.Current;
        }
    }

    protected IEnumerator ResetUnitState(int unitId, List<int> targetIds, CB_TurnData turnData)
    {
        // Copies rotation and position from the given turn data's units onto their views and
        // refreshes their HUDs, listed targets first, then the acting unit. A null id list updates
        // only the acting unit. It yields nothing, finishing on its first step.
        CB_UnitObject unit = turnData.m_worldData.GetUnitObject(unitId);
        if (targetIds != null)
        {
            List<CB_UnitObject> targets = targetIds.ConvertAll((int id) => { return turnData.m_worldData.GetUnitObject(id); });

            for (int i = 0; i < targets.Count; ++i)
            {
                targets[i].unitView.transform.localEulerAngles = targets[i].m_rotation.ToEuler();
                targets[i].unitView.transform.localPosition = targets[i].m_position.ToVector3();
                targets[i].unitView.UpdateHud(targets[i]);
            }
        }

        unit.unitView.transform.localEulerAngles = unit.m_rotation.ToEuler();
        unit.unitView.transform.localPosition = unit.m_position.ToVector3();
        unit.unitView.UpdateHud(unit);

        yield break;
    }

    protected IEnumerator ResetAllUnitState(CB_TurnData turnData)
    {
        // Same snapshot for every active targetable unit in the given turn data.
        CB_UnitObject[] all = turnData.m_worldData.m_activeTargetableUnits;
        CB_UnitObject unit;
        for (int i = 0; i < all.Length; ++i)
        {
            unit = all[i];

            unit.unitView.transform.localEulerAngles = unit.m_rotation.ToEuler();
            unit.unitView.transform.localPosition = unit.m_position.ToVector3();
            unit.unitView.UpdateHud(unit);
        }
        yield break;
    }

    #endregion
}
