/*
 * Runs one AI-controlled unit's turn through a PlayMaker state machine. OnSetUp merges the setup
 * parameters into the unit's "AI" status and reads them into UnitViewData. It then attaches a
 * PlayMakerFSM built from the chosen template and stores this controller in the template's
 * "UnitView" variable. Each turn, OnAction saves the turn data, resets MoveCount, sends ON_ACTION
 * and polls WaitActionEnd. The nested FSM actions find the controller through that variable and
 * start coroutines that append action nodes to turnData.m_actions, run them and report back as FSM
 * events. The ActionEnd state finishes the turn by scheduling WaitEnd, which clears the flag.
 */
using HutongGames.PlayMaker;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using CMath;

public class CB_UnitView_AI_Simple : CB_UnitView_AI_General
{
    /// <summary>
    /// Shape used to read a skill's Param; only its Tag list is used, to pick which skills
    /// FSM_UseSkill may try. Tag starts as an empty array rather than null.
    /// </summary>
    class FSM_UseSkill_SkillClass
    {
        public string[] Tag = new string[0];
    }

    /// <summary>
    /// AI settings read in OnSetUp from the unit's "AI" status after the setup parameters are
    /// merged into it.
    /// </summary>
    class UnitViewData
    {
        /// <summary>
        /// PlayMaker template to run; OnSetUp falls back to the "_ai_simple" asset when this is
        /// null.
        /// </summary>
        public FsmTemplate FSM;
        /// <summary>
        /// Selects which rule GetATarget uses to pick an enemy.
        /// </summary>
        public ETarget Target;
        /// <summary>
        /// Read only by the candidate-cell sort in FSM_UseSkill.
        /// </summary>
        public EMoveStyle Move;
        /// <summary>
        /// Weight on the cubed missing-HP ratio in the OPTIMAL score.
        /// </summary>
        public float HpPercentFraction = 1;
        /// <summary>
        /// Weight on the absolute-HP term of the OPTIMAL score.
        /// </summary>
        public float HpFraction = 0.5f;
        /// <summary>
        /// Weight on the cubed closeness term of the OPTIMAL score.
        /// </summary>
        public float DistanceFraction = 1;
    }

    /// <summary>
    /// CHASE sorts cells nearest the skill target first. AVOID sorts cells farthest from the unit
    /// first. RANDOM makes the comparer call every pair equal.
    /// </summary>
    enum EMoveStyle
    {
        CHASE,
        AVOID,
        RANDOM,
    }

    /// <summary>
    /// OPTIMAL scores each enemy by weighted HP and distance terms, LEAST_HP takes the lowest
    /// current hp, and LEAST_DISTANCE takes the nearest enemy.
    /// </summary>
    enum ETarget
    {
        OPTIMAL,
        LEAST_HP,
        LEAST_DISTANCE,
    }

    /// <summary>
    /// Result of FSM_TraceTarget; TraceTarget maps each value to one of its FSM events.
    /// </summary>
    enum FSM_TraceTargetResult
    {
        Succeed,
        PathNotFound,
        NoMoveCount,
        NoSpLeft,
    }

    /// <summary>
    /// Result of FSM_UseSkill; the UseSkill action maps it to an FSM event.
    /// </summary>
    enum FSM_UseSkillResult
    {
        Succeed,
        LocationNotAvailable,
        NoSkillAvaiable,
    }

    /// <summary>
    /// Result of FSM_DoAction. FSM_UseSkill also reads it to decide whether to try moving or to
    /// skip to the next skill.
    /// </summary>
    enum FSM_DoActionResult
    {
        Succeed,
        LocationNotAvaiable,
        NoSpLeft,
    }

    /// <summary>
    /// Result of TryDoAction, which also passes the built node on success.
    /// </summary>
    enum ETryDoActionResult
    {
        Succeed,
        LocationNotAvailable,
        NoSpLeft,
    }

    /// <summary>
    /// Set once in OnSetUp and read by GetATarget and the move sort.
    /// </summary>
    CB_UnitView_AI_Simple.UnitViewData unitViewData;
    /// <summary>
    /// Replaced at the start of every OnAction. All coroutines below append their nodes to it and
    /// check its m_currentSP before acting.
    /// </summary>
    CB_TurnData turnData;

    /// <summary>
    /// OnAction spins while this is true; only WaitEnd clears it, so the turn lasts until the FSM
    /// reaches ActionEnd.
    /// </summary>
    private bool WaitActionEnd = true;

    /// <summary>
    /// Reset to 0 each turn and raised after a move. FSM_TraceTarget refuses when it is above 0,
    /// and FSM_UseSkill only repositions when it is 0 or less, so these paths make at most one move
    /// per turn.
    /// </summary>
    int MoveCount;
    PlayMakerFSM FSM;

    /// <summary>
    /// Move and Wait action ids come from the game constants in OnSetUp and are empty strings when
    /// a key is missing.
    /// </summary>
    string ActionId_Move;
    string ActionId_Wait;

    /// <summary>
    /// Runs the end-of-turn steps as a coroutine, so the ActionEnd state can call Finish straight
    /// away.
    /// </summary>
    void FSM_ActionEnd()
    {
        StartCoroutine(FSM_ActionEndCoro());
    }

    /// <summary>
    /// If nothing was queued this turn, adds a Wait action, but only when SP covers its cost and
    /// the action validates. It then advances the shared coroutine counters and hands WaitEnd to
    /// CB_Coroutine_Utility.Next.
    /// </summary>
    private IEnumerator FSM_ActionEndCoro()
    {
        if(turnData.m_actions.Count==0)
        {
            string actionId = ActionId_Wait;

            // When the Wait cost would take SP below zero, no action is added and the turn still
            // ends below.
            if (turnData.m_currentSP - CDatabase.getActionData(actionId).m_action.SPCost() < 0)
            {
                
            }
            else
            {
                CB_ActionNode an = CB_ActionNode.Build(actionId, unitObject);
                // Start and end are the same cell, so the Wait node leaves the unit in place.
                an.m_posUnitStart = unitObject.m_position;
                an.m_posUnitEnd = an.m_posUnitStart;

                if (an.actionContainer.m_actionData.m_action.Valid(unitObject, an))
                {
                    turnData.m_actions.Add(an);
                    // The new node is the last in the list, so Count - 1 is its index for
                    // OnSingleAction.
                    yield return StartCoroutine(OnSingleAction(turnData, turnData.m_actions.Count - 1));
                }
            }
           
        }
        
        // These counters are updated before WaitEnd is queued, so the turn is released only after
        // the shared utility moves on to it.
        CB_Coroutine_Utility.ActionNumber++;
        CB_Coroutine_Utility.ActionPhase = CB_Coroutine_Utility.EActionPhase.ACTION;
        CB_Coroutine_Utility.SubAction++;
        CB_Coroutine_Utility.Next(WaitEnd());
    }

    /// <summary>
    /// Completes at once after clearing WaitActionEnd, which lets the polling loop in OnAction
    /// exit.
    /// </summary>
    IEnumerator WaitEnd()
    {
        WaitActionEnd = false;

        yield break;
    }

    /// <summary>
    /// PlayMaker groups the nested actions under this category name in the editor.
    /// </summary>
    const string FSM_CATEGORY = "Unit Action Phase";
    /// <summary>
    /// Event sent by OnAction to start the unit's graph for the turn.
    /// </summary>
    const string FSM_EVENT_ON_ACTION = "ON_ACTION";
    /// <summary>
    /// The template must define an object variable with this name: OnSetUp writes the controller
    /// into it, and FsmActionBase reads it back.
    /// </summary>
    const string FSM_VAR_UNITVIEW = "UnitView";

    /// <summary>
    /// Base for the actions below. It resolves the owning controller from the FSM's "UnitView"
    /// variable on first use and caches it for later calls.
    /// </summary>
    public abstract class FsmActionBase : FsmStateAction
    {
        private CB_UnitView_AI_Simple _UnitView;
        protected CB_UnitView_AI_Simple UnitView
        {
            get
            {
                if (_UnitView == null)
                {
                    FsmObject fsmObject = Fsm.Variables.FindFsmObject(FSM_VAR_UNITVIEW);
                    // While the variable is still empty, nothing is cached, so a later access
                    // looks it up again.
                    if (fsmObject.Value != null)
                    {
                        _UnitView = (CB_UnitView_AI_Simple)fsmObject.Value;
                    }
                }

                return _UnitView;
            }
        }
    }

    /// <summary>
    /// Writes or reads a named float in the given unit's "AI" status object; Get passes 0 as the
    /// fallback value.
    /// </summary>
    [ActionCategory(FSM_CATEGORY)]
    public class FlagOperation : FsmActionBase
    {
        public enum OperationType
        {
            Set,
            Get
        }

        /// <summary>
        /// Can be any unit view, not only the one running this FSM.
        /// </summary>
        [ObjectType(typeof(CB_UnitView))]
        public FsmObject Unit;
        [ObjectType(typeof(OperationType))]
        public FsmEnum Type;
        public FsmString FlagName;
        public FsmFloat Value;

        public override void OnEnter()
        {
            // The switch has cases only for Set and Get; any other value just finishes.
            CB_UnitView unitView = (CB_UnitView)Unit.Value;
            switch ((OperationType)Type.Value)
            {
                case OperationType.Set:
                    unitView.unitObject.m_status.GetObject("AI").SetFloat(FlagName.Value, Value.Value);
                    break;
                case OperationType.Get:
                    Value.Value = unitView.unitObject.m_status.GetObject("AI").GetFloat(FlagName.Value, 0);
                    break;
            }

            Finish();
        }
    }

    /// <summary>
    /// Reports unit stats to the FSM. HpPercent is a fraction, not a percentage: hp 300 with HpMax
    /// 1200 gives 0.25.
    /// </summary>
    [ActionCategory(FSM_CATEGORY)]
    public class GetUnitStat : FsmActionBase
    {
        public enum EStatType
        {
            HpPercent,
        }

        [ObjectType(typeof(CB_UnitView))]
        public FsmObject Unit;
        [ObjectType(typeof(EStatType))]
        public FsmEnum StatType;
        public FsmFloat ReturnValue;

        public override void OnEnter()
        {
            CB_UnitView unitView = (CB_UnitView)Unit.Value;
            EStatType type = (EStatType)StatType.Value;
            switch(type)
            {
                case EStatType.HpPercent:
                    // Casting hp to float keeps the division from truncating: 300/1200 gives 0.25
                    // rather than 0.
                    ReturnValue.Value = ((float)unitView.unitObject.m_hp) / unitView.unitObject.GetStatus("HpMax").Int;
                    break;
            }

            Finish();
        }
    }

    /// <summary>
    /// Last state of a turn; calling FSM_ActionEnd starts the release of the OnAction wait.
    /// </summary>
    [ActionCategory(FSM_CATEGORY)]
    public class ActionEnd : FsmActionBase
    {
        public override void OnEnter()
        {
            UnitView.FSM_ActionEnd();
            Finish();
        }
    }

    /// <summary>
    /// Uses one skill whose tags match SkillTag, or an untagged or "Regular" skill when SkillTag is
    /// empty. The state does not finish in OnEnter; callback raises the result event and then
    /// finishes it.
    /// </summary>
    [ActionCategory(FSM_CATEGORY)]
    public class UseSkill : FsmActionBase
    {
        public FsmObject Target;

        public FsmString SkillTag;

        /// <summary>
        /// When true, a skill that finds no spot from the current cell may reposition the unit
        /// first, if it has not moved yet this turn.
        /// </summary>
        public FsmBool MoveIfLocationNotAvailable;

        public FsmEvent OnSucced;
        public FsmEvent OnLocationNotFound;
        public FsmEvent OnNoSkillAvaiable;

        public override void OnEnter()
        {
            // The branch keeps a null Target from being dereferenced; FSM_UseSkill then picks a
            // target for each skill itself.
            if(Target.Value!=null)
                UnitView.StartCoroutine(UnitView.FSM_UseSkill(((CB_UnitView)Target.Value).unitObject, this.SkillTag.Value, MoveIfLocationNotAvailable.Value, callback));
            else
                UnitView.StartCoroutine(UnitView.FSM_UseSkill(null, this.SkillTag.Value, MoveIfLocationNotAvailable.Value, callback));
        }

        /// <summary>
        /// The three cases cover every FSM_UseSkillResult, so one event is always raised before
        /// Finish.
        /// </summary>
        private void callback(FSM_UseSkillResult result)
        {
            switch(result)
            {
                case FSM_UseSkillResult.Succeed:
                    Fsm.Event(OnSucced);
                    break;
                case FSM_UseSkillResult.NoSkillAvaiable:
                    Fsm.Event(OnNoSkillAvaiable);
                    break;
                case FSM_UseSkillResult.LocationNotAvailable:
                    Fsm.Event(OnLocationNotFound);
                    break;
            }
            Finish();
        }
    }

    /// <summary>
    /// Runs one action by id against the Target view's unit from the current position, with no
    /// movement. The result comes back through callback.
    /// </summary>
    [ActionCategory(FSM_CATEGORY)]
    public class DoAction : FsmActionBase
    {
        public FsmString ActionId;
        public FsmObject Target;
        public FsmEvent OnSucced;
        public FsmEvent OnLocationNotFound;
        public FsmEvent OnNoSpLeft;

        public override void OnEnter()
        {
            // Target.Value is cast and dereferenced directly, with no null check.
            CB_UnitObject TargetObj = ((CB_UnitView)Target.Value).unitObject;

            UnitView.StartCoroutine(UnitView.FSM_DoAction(ActionId.Value, TargetObj, callback));
        }

        private void callback(FSM_DoActionResult result)
        {
            switch (result)
            {
                case FSM_DoActionResult.Succeed:
                    Fsm.Event(OnSucced);
                    break;
                case FSM_DoActionResult.NoSpLeft:
                    Fsm.Event(OnNoSpLeft);
                    break;
                case FSM_DoActionResult.LocationNotAvaiable:
                    Fsm.Event(OnLocationNotFound);
                    break;
            }
            Finish();
        }
    }

    /// <summary>
    /// Moves the unit toward Target, or toward GetATarget's choice when Target is empty, and raises
    /// one event per FSM_TraceTargetResult.
    /// </summary>
    [ActionCategory(FSM_CATEGORY)]
    public class TraceTarget : FsmActionBase
    {
        public FsmObject Target;

        public FsmEvent OnSucceed;
        public FsmEvent OnPathNotFound;
        public FsmEvent OnNoMoveCount;
        public FsmEvent OnNoSpLeft;

        public override void OnEnter()
        {
            CB_UnitView unitView = (CB_UnitView)Target.Value;
            if (unitView != null)
            {
                UnitView.StartCoroutine(UnitView.FSM_TraceTarget(unitView.unitObject, callback));
            }
            else
            {
                // GetATarget can return null; FSM_TraceTarget reports that as PathNotFound.
                UnitView.StartCoroutine(UnitView.FSM_TraceTarget(UnitView.GetATarget(), callback));
            }

        }

        private void callback(FSM_TraceTargetResult result)
        {
            switch (result)
            {
                case FSM_TraceTargetResult.Succeed:
                    Fsm.Event(OnSucceed);
                    break;
                case FSM_TraceTargetResult.PathNotFound:
                    Fsm.Event(OnPathNotFound);
                    break;
                case FSM_TraceTargetResult.NoMoveCount:
                    Fsm.Event(OnNoMoveCount);
                    break;
                case FSM_TraceTargetResult.NoSpLeft:
                    Fsm.Event(OnNoSpLeft);
                    break;
            }
            Finish();
        }
    }

    /// <summary>
    /// Picks an enemy with GetATarget and raises OnNoTarget or OnSucceed; unlike the other actions,
    /// it does not call Finish.
    /// </summary>
    [ActionCategory(FSM_CATEGORY)]
    public class GetTarget : FsmActionBase
    {
        public FsmObject ReturnTarget;
        public FsmEvent OnSucceed;
        public FsmEvent OnNoTarget;
        public override void OnEnter()
        {
            CB_UnitObject unitObject = UnitView.GetATarget();

            if (unitObject == null)
            {
                base.Fsm.Event(OnNoTarget);
            }
            else
            {
                // The view is stored, rather than the unit object, so later actions can pass it
                // back as their Target.
                ReturnTarget.Value = unitObject.unitView;
                base.Fsm.Event(OnSucceed);
            }
        }
    }

    /// <summary>
    /// Checks run in this order: no target, already moved, then not enough SP for the move. Paths
    /// are then tried with 1, 3 and 6 as the third argument, and the first path's first cell
    /// becomes the move destination. The move runs only if the action validates.
    /// </summary>
    private IEnumerator FSM_TraceTarget(CB_UnitObject target,Action<FSM_TraceTargetResult> callback)
    {
        // With no target left there is no path to trace.
        if (target == null)
        {
            callback(FSM_TraceTargetResult.PathNotFound);
            yield break;
        }
        // MoveCount is 0 at turn start, so a second trace in the same turn returns NoMoveCount.
        if(MoveCount>0)
        {
            callback(FSM_TraceTargetResult.NoMoveCount);
            yield break;
        }

        // Only the move cost is checked here; a later skill may still lack SP.
        if (turnData.m_currentSP - CDatabase.getActionData(ActionId_Move).m_action.SPCost() < 0)
        {
            callback(FSM_TraceTargetResult.NoSpLeft);
            yield break;
        }

        GetTraceTargetTargetResult gttr = new GetTraceTargetTargetResult();
        yield return StartCoroutine(GetTraceTargetPath(target, gttr, 1));

        CB_ActionNode ActionNode = null;

        if(gttr.Path==null)
        {
            // A fresh result object keeps the retry from seeing the failed attempt's data.
            gttr = new GetTraceTargetTargetResult();
            float leastDistance = 3;
            yield return StartCoroutine(GetTraceTargetPath(target, gttr, leastDistance));
        }

        if(gttr.Path==null)
        {
            gttr = new GetTraceTargetTargetResult();
            float leastDistance = 6;
            yield return StartCoroutine(GetTraceTargetPath(target, gttr, leastDistance));
        }

        if (gttr.Path!=null)
        {
            ActionNode = CB_ActionNode.Build(ActionId_Move, unitObject);
            ActionNode.m_posUnitStart = unitObject.m_position;
            // Only the first entry of Path becomes the end cell.
            ActionNode.m_posUnitEnd = gttr.Path[0];
            ActionNode.m_actionPosition = ActionNode.m_posUnitEnd;
        }

        if (ActionNode != null)
        {
            if (ActionNode.actionContainer.m_actionData.m_action.Valid(unitObject, ActionNode))
            {
                turnData.m_actions.Add(ActionNode);
                yield return StartCoroutine(OnSingleAction(turnData, turnData.m_actions.Count - 1));
                // The count rises only after the move has run and only on success, so a failed
                // trace leaves the move available.
                MoveCount++;
                callback(FSM_TraceTargetResult.Succeed);
            }
            else
                callback(FSM_TraceTargetResult.PathNotFound);
        }
        else
            callback(FSM_TraceTargetResult.PathNotFound);

    }

    /// <summary>
    /// Gathers usable skills filtered by tag, availability and SP, then tries them in list order.
    /// Each is tried first from the current cell; on LocationNotAvailable, and if allowed, it
    /// searches the move range for a cell from which the skill hits the most targets. The first
    /// success ends the call.
    /// </summary>
    private IEnumerator FSM_UseSkill(CB_UnitObject target,string SkillTag,bool moveIfNoLocationAvailable, Action<FSM_UseSkillResult> callback)
    {
        List<CB_Skill> avaiableSkills = new List<CB_Skill>();

        for (int i = 0; i < unitObject.m_skill.Count; i++)
        {
            // Example: with SkillTag "Heal", a skill tagged ["Buff","Heal"] is kept and one tagged
            // ["Buff"] is skipped. The string comparison is exact and case-sensitive.
            if (!string.IsNullOrEmpty(SkillTag))
            {
                CSON skill_param = unitObject.m_skill[i].Param;
                FSM_UseSkill_SkillClass param = CSON.FromCSON<FSM_UseSkill_SkillClass>(skill_param);

                bool contains = false;
                for (int n=0;n< param.Tag.Length;n++)
                {
                    if(param.Tag[n]==SkillTag)
                    {
                        contains = true;
                        break;
                    }
                }

                if (!contains)
                    continue;
            }
            else
            {
                // With no tag requested, untagged skills pass, and a skill tagged
                // ["Regular","Heal"] passes, but ["Heal"] alone is skipped.
                CSON skill_param = unitObject.m_skill[i].Param;
                FSM_UseSkill_SkillClass param = CSON.FromCSON<FSM_UseSkill_SkillClass>(skill_param);

                if(param.Tag.Length!=0)
                {
                    bool isnotregular = true;

                    for (int n = 0; n < param.Tag.Length; n++)
                    {
                        if (param.Tag[n] == "Regular")
                        {
                            isnotregular = false;
                            break;
                        }
                    }

                    if (isnotregular)
                        continue;
                }
            }

            // The skill must be available and its cost must leave SP at zero or more: with 5 SP, a
            // cost of 5 passes and a cost of 6 fails.
            if (unitObject.m_skill[i].Available()&&turnData.m_currentSP - CDatabase.getActionData(unitObject.m_skill[i].Actionid).m_action.SPCost()>=0)
            {
                avaiableSkills.Add(unitObject.m_skill[i]);
            }
        }

        if (avaiableSkills.Count==0)
        {
            callback(FSM_UseSkillResult.NoSkillAvaiable);
            yield break;
        }

        // Order follows unitObject.m_skill, so earlier skills take priority.
        for (int skillIndex = 0;skillIndex < avaiableSkills.Count;skillIndex++)
        {
            CB_Skill skillsnow = avaiableSkills[skillIndex];
            CB_UnitObject skillTarget = null;

            CB_ActionData actionData = CDatabase.getActionData( skillsnow.Actionid);
            IxriTro.Discription.Standard.CAreaInfo areaInfo = IxriTro.Discription.Standard.CActionReader.ReadAreaInfo(actionData.m_param.GetObject("Area"));

            // A Target passed in is used only when it suits the skill's target type. Otherwise
            // ALLY types fall back to the nearest teammate, and ENEMY and ALL types fall back to
            // GetATarget.
            switch (areaInfo.targetType)
            {
                case IxriTro.Discription.Standard.CAreaInfo.ETargetType.SELF:
                    skillTarget = this.unitObject;
                    break;
                case IxriTro.Discription.Standard.CAreaInfo.ETargetType.ALLY:
                    if (target != null && target.m_team == unitObject.m_team)
                        skillTarget = target;
                    else
                        skillTarget = GetAFriendlyTarget(true);
                    break;
                case IxriTro.Discription.Standard.CAreaInfo.ETargetType.ALLY_NO_SELF:
                    if (target != null && target.m_team == unitObject.m_team&&target.m_id!=unitObject.m_id)
                        skillTarget = target;
                    else
                        skillTarget = GetAFriendlyTarget(false);
                    break;
                case IxriTro.Discription.Standard.CAreaInfo.ETargetType.ENEMY:
                case IxriTro.Discription.Standard.CAreaInfo.ETargetType.ALL:
                    if (target != null && target.m_team != unitObject.m_team)
                        skillTarget = target;
                    else
                        skillTarget = GetATarget();
                    break;
                case IxriTro.Discription.Standard.CAreaInfo.ETargetType.ALL_NO_SELF:
                    if (target != null && target.m_team != unitObject.m_team && target.m_id != unitObject.m_id)
                        skillTarget = target;
                    else
                        skillTarget = GetATarget();
                    break;
            }

            // A missing target stops the whole call here instead of moving on to the next skill.
            if (skillTarget == null)
            {
                callback(FSM_UseSkillResult.LocationNotAvailable);
                yield break;
            }

            {
                // Starts as LocationNotAvaiable, so the move search below runs unless the callback
                // reports something else.
                FSM_DoActionResult result=FSM_DoActionResult.LocationNotAvaiable;

                yield return StartCoroutine(FSM_DoAction(skillsnow.Actionid, skillTarget, (res)=> { result = res; }));


                switch (result)
                {
                    case FSM_DoActionResult.Succeed:
                        // Cooldown is reset only after the skill has actually run.
                        skillsnow.CoolDown = skillsnow.FullCoolDown;
                        callback(FSM_UseSkillResult.Succeed);
                        yield break;
                    case FSM_DoActionResult.LocationNotAvaiable:
                        break;
                    case FSM_DoActionResult.NoSpLeft:
                        // This continue skips the move search and goes to the next skill.
                        continue;
                }

                // Reached only on LocationNotAvaiable. Repositioning needs the flag and no move
                // made yet this turn.
                if (moveIfNoLocationAvailable&&MoveCount<=0)
                {
                    CB_ActionNode moveActionNode = CB_ActionNode.Build(ActionId_Move, unitObject);
                    moveActionNode.m_posUnitStart = unitObject.m_position;

                    // SP must cover both the move and the skill: 10 SP with costs 4 and 7 fails,
                    // and the whole call then reports NoSkillAvaiable.
                    if (turnData.m_currentSP - moveActionNode.actionContainer.m_actionData.m_action.SPCost() - CDatabase.getActionData(skillsnow.Actionid).m_action.SPCost() < 0)
                    {
                        callback(FSM_UseSkillResult.NoSkillAvaiable);
                        yield break;
                    }

                    // Candidate cells lie within the unit's move distance. The current cell, cells
                    // that collide and cells whose straight path crosses an enemy unit are dropped.
                    CGridVector[] allPointsInMove = CSingleton<CBS_Manager>.Instance.m_fieldMarker.GetAllPoints(unitObject.m_position, unitObject.m_radius, unitObject.GetStatus("MoveDistance").GridUnit);
                    List<CGridVector> allmovablepos = new List<CGridVector>();
                    for (int i = 0; i < allPointsInMove.Length; i++)
                    {
                        if (allPointsInMove[i] == unitObject.m_position)
                            continue;
                        if (!CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(unitObject.m_id, allPointsInMove[i], unitObject.m_radius.unit, true) && !CSingleton<CB_Manager>.Instance.Collision.AnyUnitCrossLine(unitObject.m_id, unitObject.m_position, allPointsInMove[i], CB_Manager.CB_Manager_Collision.EUnitPassBlockMode.ENEMY))
                        {
                            allmovablepos.Add(allPointsInMove[i]);
                        }
                    }

                    {
                        // Distances are computed once per cell, so the comparer only does
                        // dictionary lookups.
                        Dictionary<CGridVector, float> allDistanceTarget = new Dictionary<CGridVector, float>();
                        Dictionary<CGridVector, float> allDistance = new Dictionary<CGridVector, float>();
                        for (int i = 0; i < allmovablepos.Count; i++)
                        {
                            allDistanceTarget[allmovablepos[i]] = (allmovablepos[i] - skillTarget.m_position).magnitude.unit;
                            allDistance[allmovablepos[i]] = (allmovablepos[i] - this.unitObject.m_position).magnitude.unit;
                        }
                        // Sort order decides ties, because the scan below keeps only strictly
                        // better cells. Example for CHASE: cells 2 and 3 from the target come in
                        // that order; with both 2 away, the one nearer the unit comes first. AVOID
                        // puts the cell farthest from the unit first.
                        allmovablepos.Sort((CGridVector aa, CGridVector bb) =>
                        {
                            if (unitViewData.Move == EMoveStyle.CHASE)
                            {
                                int comparevalueDistanceTarget = allDistanceTarget[aa].CompareTo(allDistanceTarget[bb]);
                                if (comparevalueDistanceTarget != 0)
                                    return comparevalueDistanceTarget;
                                else
                                    return allDistance[aa].CompareTo(allDistance[bb]);
                            }
                            else if(unitViewData.Move==EMoveStyle.AVOID)
                            {
                                int comparevalueDistance = allDistance[bb].CompareTo(allDistance[aa]);
                                if (comparevalueDistance != 0)
                                    return comparevalueDistance;
                                else
                                    return allDistanceTarget[aa].CompareTo(allDistanceTarget[bb]);
                            }
                            else
                                return 0;
                        });
                    }

                    CB_ActionNode bestMoveAN = null;
                    CB_ActionNode bestActionAN = null;
                    int bestTargetCount = 0;

                    // For ALL and ALL_NO_SELF skills, only hits on units outside the unit's team
                    // are counted, so hitting allies adds nothing.
                    bool alltargets = false;
                    alltargets = (IxriTro.Discription.Standard.CActionReader.ReadAreaInfo(
                        CDatabase.getActionData(skillsnow.Actionid).m_param.GetObject("Area")).targetType
                        == IxriTro.Discription.Standard.CAreaInfo.ETargetType.ALL ||
                        IxriTro.Discription.Standard.CActionReader.ReadAreaInfo(
                        CDatabase.getActionData(skillsnow.Actionid).m_param.GetObject("Area")).targetType
                        == IxriTro.Discription.Standard.CAreaInfo.ETargetType.ALL_NO_SELF);

                    for (int movePosI = 0; movePosI < allmovablepos.Count; movePosI++)
                    {
                        // Yields one frame before cells 0, 25, 50 and so on, spreading a long
                        // search over several frames.
                        if (movePosI % 25 == 0)
                            yield return null;

                        // One move node is reused for every cell; it is cloned when a new best is
                        // found, so later cells do not change the saved copy.
                        moveActionNode.m_posUnitEnd = allmovablepos[movePosI];
                        moveActionNode.m_actionPosition = allmovablepos[movePosI];

                        // A clone placed at the candidate cell lets TryDoAction test from there
                        // without moving the real unit.
                        CB_UnitObject cloneSelf = this.unitObject.Clone();
                        cloneSelf.m_position = moveActionNode.m_posUnitEnd;

                        ETryDoActionResult tryDoActionResult = ETryDoActionResult.LocationNotAvailable;
                        CB_ActionNode skillActionNode = null;

                        bool tryDone = false;

                        TryDoAction(cloneSelf, skillsnow.Actionid, skillTarget, (res, an) => {
                            skillActionNode = an;
                            tryDoActionResult = res;
                            tryDone = true;
                        });

                        // Waits until the callback has run; TryDoAction reports through the
                        // callback instead of a return value.
                        while (!tryDone)
                        {
                            yield return null;
                        }


                        

                        switch (tryDoActionResult)
                        {
                            case ETryDoActionResult.Succeed:
                                break;
                            case ETryDoActionResult.LocationNotAvailable:
                                continue;
                            case ETryDoActionResult.NoSpLeft:
                                // An SP failure here ends the whole call; it does not try the
                                // remaining cells or skills.
                                callback(FSM_UseSkillResult.NoSkillAvaiable);
                                yield break;
                        }

                        // Targets the skill would hit from this cell, used to score the cell.
                        List<CB_UnitObject> cb= skillActionNode.actionContainer.m_actionData.m_action.GetTarget(cloneSelf, skillActionNode);

                        int count = cb.Count;
                        if (alltargets)
                        {
                            count = 0;
                            for (int i = 0; i < cb.Count; i++)
                            {
                                if (cb[i].m_team != cloneSelf.m_team)
                                    count++;
                            }
                        }

                        // Only a strictly higher count replaces the best, so the earliest cell in
                        // sort order wins ties. For single-target skills, the first cell that hits
                        // anything ends the search.
                        if (count > bestTargetCount)
                        {
                            bestMoveAN = moveActionNode.Clone();
                            bestActionAN = skillActionNode.Clone();
                            bestTargetCount = count;

                            if (areaInfo.areaType == IxriTro.Discription.Standard.CAreaInfo.EAreaType.SINGLE)
                                break;
                        }
                    }

                    // The move runs before the skill so the skill starts from the new cell.
                    // MoveCount is raised and the cooldown is set before each action runs.
                    if(bestTargetCount>0)
                    {
                        turnData.m_actions.Add(bestMoveAN);
                        MoveCount++;
                        yield return StartCoroutine(OnSingleAction(turnData, turnData.m_actions.Count - 1));

                        turnData.m_actions.Add(bestActionAN);
                        skillsnow.CoolDown = skillsnow.FullCoolDown;
                        yield return StartCoroutine(OnSingleAction(turnData, turnData.m_actions.Count - 1));

                        callback(FSM_UseSkillResult.Succeed);
                        yield break;
                    }
                }
            }
        }

        // Reached when every skill failed to find a spot, or had too little SP from the current
        // cell.
        callback(FSM_UseSkillResult.LocationNotAvailable);
    }

    /// <summary>
    /// Uses TryDoAction with the real unit at its current cell. On success it appends the node and
    /// runs it; otherwise it passes the failure on as the matching FSM_DoActionResult.
    /// </summary>
    private IEnumerator FSM_DoAction(string actionId,CB_UnitObject target, Action<FSM_DoActionResult> callback)
    {
        ETryDoActionResult tryDopActionResult = ETryDoActionResult.LocationNotAvailable;
        CB_ActionNode actionNode = null;

        bool result = false;

        TryDoAction(unitObject, actionId, target, (res, an) => {
            actionNode = an;
            tryDopActionResult = res;
            result = true;
        }); 
        while(!result)
        {
            yield return null;
        }

        // Only Succeed leaves the switch; both failure cases report and stop first.
        switch (tryDopActionResult)
        {
            case ETryDoActionResult.Succeed:
                break;
            case ETryDoActionResult.LocationNotAvailable:
                callback(FSM_DoActionResult.LocationNotAvaiable);
                yield break;
            case ETryDoActionResult.NoSpLeft:
                callback(FSM_DoActionResult.NoSpLeft);
                yield break;
        }

        turnData.m_actions.Add(actionNode);
        yield return StartCoroutine(OnSingleAction(turnData, turnData.m_actions.Count - 1));

        callback(FSM_DoActionResult.Succeed);
    }

    /// <summary>
    /// Try to build an actionNode, at a proper locacation and destination to confront the target
    /// </summary>
    private void TryDoAction(CB_UnitObject self,string actionId, CB_UnitObject target, Action<ETryDoActionResult,CB_ActionNode> callback)
    {
        // SP is checked before the target, so with too little SP a null target still reports
        // NoSpLeft.
        CB_ActionData actionData = CDatabase.getActionData(actionId);
        if (turnData.m_currentSP - actionData.m_action.SPCost() < 0)
        {
            callback(ETryDoActionResult.NoSpLeft, null);
            return;
        }

        if (target == null)
        {
            callback(ETryDoActionResult.LocationNotAvailable, null);
            return;
        }

        // The node is built for the given unit object, which FSM_UseSkill passes as a clone at a
        // candidate cell.
        CB_ActionNode actionNode = CB_ActionNode.Build(actionData, self);
        actionNode.m_posUnitStart = self.m_position;

        IxriTro.Discription.Standard.CAreaInfo areaInfo = IxriTro.Discription.Standard.CActionReader.ReadAreaInfo(actionData.m_param.GetObject("Area"));

        // For area types that are not movable, the end cell is pinned to the start; otherwise it
        // stays as Build set it.
        if (!areaInfo.movable)
            actionNode.m_posUnitEnd = self.m_position;

        // Self-targeted actions aim at the unit's own cell and id, whatever target was passed.
        if (areaInfo.targetType == IxriTro.Discription.Standard.CAreaInfo.ETargetType.SELF)
        {
            actionNode.m_actionPosition = self.m_position;
            actionNode.m_TargetUnitIds.Add(self.m_id);
            if (actionNode.actionContainer.m_actionData.m_action.Valid(self, actionNode))
            {
                callback(ETryDoActionResult.Succeed, actionNode);
                return;
            }
        }
        else if (areaInfo.areaType == IxriTro.Discription.Standard.CAreaInfo.EAreaType.SINGLE)
        {
            // Single-target actions aim straight at the target's cell, and Valid decides whether
            // it is in range.
            actionNode.m_TargetUnitIds.Add(target.m_id);
            actionNode.m_actionPosition = target.m_position;

            if (actionNode.actionContainer.m_actionData.m_action.Valid(self, actionNode))
            {
                callback(ETryDoActionResult.Succeed, actionNode);
                return;
            }
        }
        else if (areaInfo.areaType == IxriTro.Discription.Standard.CAreaInfo.EAreaType.CIRCLE)
        {
            // Tries every cell within the circle radius plus the target's radius of the target;
            // radius 2 and target radius 1 give cells up to 3 away. It keeps cells within the
            // action range of the unit and picks the one that hits the target along with the most
            // units.
            IxriTro.Discription.Standard.CCircleInfo circleInfo = IxriTro.Discription.Standard.CActionReader.ReadCircleInfo(actionData.m_param.GetObject("Area"));
            
            //collect all placable gird
            CGridVector[] gridPoint = CSingleton<CBS_Manager>.Instance.m_fieldMarker.GetAllPoints(target.m_position, new CGridUnit(0), new CGridUnit( circleInfo.GetRadius().unit+target.m_radius.unit));
            List<CGridVector> posList = new List<CGridVector>();
            CGridUnit maxActionDistance = areaInfo.GetMaxActionDistance(self.m_radius);
            for (int i= 0; i < gridPoint.Length; i++)
            {
                // Range is measured from the unit's current cell to the aim cell.
                if ((gridPoint[i] - self.m_position).magnitude.unit> maxActionDistance.unit)
                    continue;
                posList.Add(gridPoint[i]);
            }

            //sort grid by target distance
            Dictionary<CGridVector, float> allDistanceTarget = new Dictionary<CGridVector, float>();
            Dictionary<CGridVector, float> allDistance = new Dictionary<CGridVector, float>();
            for (int i = 0; i < posList.Count; i++)
            {
                allDistanceTarget[posList[i]] = (posList[i] - target.m_position).magnitude.unit;
                allDistance[posList[i]] = (posList[i] - self.m_position).magnitude.unit;
            }
            // Cells nearest the target come first, and ties go to the cell nearer the unit.
            // Combined with the strict comparison below, this picks the tightest aim among equal
            // hit counts.
            posList.Sort((CGridVector a, CGridVector b) => {
                int comparevalueDistanceTarget = allDistanceTarget[a].CompareTo(allDistanceTarget[b]);
                if (comparevalueDistanceTarget != 0)
                    return comparevalueDistanceTarget;
                else
                    return allDistance[a].CompareTo(allDistance[b]);
            });

            //find the best grid to target
            CGridVector bestPoint = CGridVector.zero;
            int bestHitCountCurr = 0;
            for(int i=0;i<posList.Count;i++)
            {
                actionNode.m_actionPosition = posList[i];

                if (actionNode.actionContainer.m_actionData.m_action.Valid(self, actionNode))
                {
                    List<CB_UnitObject> list = actionNode.actionContainer.m_actionData.m_action.GetTarget(self, actionNode);

                    for (int j = 0; j < list.Count; j++)
                    {
                        // A cell counts only when the target is among its hits; the total count
                        // includes every other unit hit there.
                        if (list[j].m_id == target.m_id && list.Count > bestHitCountCurr)
                        {
                            bestPoint = posList[i];
                            bestHitCountCurr = list.Count;
                        }
                    }
                }
            }

            // Stays at 0 unless some valid cell hit the target, in which case the node is aimed at
            // the best cell.
            if(bestHitCountCurr>0)
            {
                actionNode.m_actionPosition = bestPoint;
                callback(ETryDoActionResult.Succeed, actionNode);
                return;
            }
        }


        // Reached when a self or single-target action fails Valid, when no circle cell hits the
        // target, or for any other area type.
        callback(ETryDoActionResult.LocationNotAvailable, null);
        return;
    }

    /// <summary>
    /// Searches a fan of directions around the line to the target. Along each direction it steps
    /// back from the useful move distance in 0.5 steps to the first cell that is free and not
    /// blocked by enemies, then keeps the free cell nearest the target. It returns null when the
    /// unit would not move or would end at or within leastDistance of the target.
    /// </summary>
    private CB_ActionNode TraceEnemy(CGridUnit leastDistance,CB_UnitObject target)
    {
        CB_ActionNode ActionNode = new CB_ActionNode();
        ActionNode.actionContainer = CB_ActionContainer.Build(ActionId_Move);
        ActionNode.m_posUnitStart = unitObject.m_position;
        ActionNode.m_posUnitEnd = CGridVector.zero;

        CGridUnit distance = CGridVector.Distance(ActionNode.m_posUnitStart, target.m_position);

        CGridUnit usefulMoveDistance = distance;
        // Caps the step at the smaller of the distance to the target and the unit's MoveDistance:
        // target 7 away with MoveDistance 5 gives 5.
        usefulMoveDistance.unit = Mathf.Min(usefulMoveDistance.unit, unitObject.GetStatus("MoveDistance").GridUnit.unit);

        CGridVector towardTargetNormalized = (target.m_position - ActionNode.m_posUnitStart).normalized;
        CGridVector towardTargetVerticalNormalized = new CGridVector(towardTargetNormalized.y, -towardTargetNormalized.x);

        CGridUnit leastDistanceFromTarget = CGridUnit.MaxValue;
        CGridVector bestMovePos = ActionNode.m_posUnitStart;

        // The offset scales the perpendicular: 0 points straight at the target, 1 gives 45 degrees
        // off and 3 about 72 degrees, on either side.
        for (float addtionalAngle = -3f; addtionalAngle <= 3; addtionalAngle += 0.3f)
        {
            CGridVector dist = towardTargetNormalized + towardTargetVerticalNormalized * addtionalAngle;
            dist.Normalize();

            // Going from far to near, the break below keeps the farthest reachable cell in each
            // direction.
            for (float distanceIndex = usefulMoveDistance.unit; distanceIndex >= 0; distanceIndex -= 0.5f)
            {
                CGridVector movePos = CGridVector.NearestGrid(ActionNode.m_posUnitStart, ActionNode.m_posUnitStart + dist * distanceIndex);
                if (!CSingleton<CB_Manager>.Instance.Collision.IsObjectCollides(unitObject.m_id, movePos, unitObject.m_radius.unit, true) && !CSingleton<CB_Manager>.Instance.Collision.AnyUnitCrossLine(unitObject.m_id, ActionNode.m_posUnitStart, movePos, CB_Manager.CB_Manager_Collision.EUnitPassBlockMode.ENEMY))
                {
                    if (CGridVector.Distance(movePos,target.m_position) < leastDistanceFromTarget)
                    {
                        leastDistanceFromTarget = CGridVector.Distance(movePos, target.m_position);
                        bestMovePos = movePos;
                    }

                    break;
                }
            }
        }

        ActionNode.m_posUnitEnd = bestMovePos;

        // Not moving at all counts as no useful move.
        if (ActionNode.m_posUnitEnd == ActionNode.m_posUnitStart)
            return null;

        // If the best cell is already within or exactly at leastDistance of the target, no move is
        // returned.
        if (CGridVector.Distance(ActionNode.m_posUnitEnd, target.m_position) < leastDistance ||
            CGridVector.Distance(ActionNode.m_posUnitEnd, target.m_position) == leastDistance)
        {
            return null;
        }

        ActionNode.m_actionPosition = ActionNode.m_posUnitEnd;
        return ActionNode;
    }

    /// <summary>
    /// Picks the nearest unit from another team and traces toward it with 4 as leastDistance;
    /// returns null when there are no such units.
    /// </summary>
    private CB_ActionNode TraceNearestEnemy()
    {
        CB_UnitObject[] enemies = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
        CB_UnitObject enemy = null;
        CGridUnit dist = CGridUnit.MaxValue;
        foreach (var unit in enemies)
        {
            if (unit.m_team != unitObject.m_team)
            {
                CGridUnit test = CGridVector.Distance(unit.m_position, unitObject.m_position);
                if (test < dist)
                {
                    dist = test;

                    enemy = unit;
                }
            }
        }

        if (enemy == null)
            return null;

        return TraceEnemy(new CGridUnit(4), enemy);
    }

    /// <summary>
    /// Picks the unit from another team with the lowest hp, keeping the first found on ties, and
    /// traces toward it with 4 as leastDistance.
    /// </summary>
    private CB_ActionNode TraceUnhealthiestEnemy()
    {
        CB_UnitObject[] enemies = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
        CB_UnitObject enemy = null;
        float leastHp = float.MaxValue;
        foreach (var unit in enemies)
        {
            if (unit.m_team != unitObject.m_team)
            {
                if (leastHp > unit.m_hp)
                {
                    leastHp = unit.m_hp;

                    enemy = unit;
                }
            }
        }
        if (enemy == null)
            return null;

        return TraceEnemy(new CGridUnit(4), enemy);
    }

    /// <summary>
    /// The order matters: parameters are merged into the AI status before deserializing, and the
    /// controller is written into "UnitView" only after the template has been applied to the new
    /// component.
    /// </summary>
    protected override void OnSetUp(CB_UnitView.BehaviourType behaviourType, CSON param)
    {
        base.OnSetUp(behaviourType, param);

        CSON aiStatus = unitObject.m_status.GetObject("AI");
        // Merging into the status object makes setup values and FlagOperation values share one
        // store, which UnitViewData is then read from.
        aiStatus.RepaceElement(param);
        this.unitViewData = CSON.FromCSON<UnitViewData>(aiStatus);

        ActionId_Move = CGameSetting.Get().GameConstant.GetObject("ActionId").GetString("Move", string.Empty);
        ActionId_Wait = CGameSetting.Get().GameConstant.GetObject("ActionId").GetString("Wait", string.Empty);

        if (this.unitViewData.FSM == null)
            this.unitViewData.FSM = CAssetLoader.GetAsset<FsmTemplate>("_ai_simple");

        FSM = this.gameObject.AddComponent<PlayMakerFSM>();
        FSM.SetFsmTemplate(this.unitViewData.FSM);

        // The variable is looked up on the FSM after SetFsmTemplate, so it must exist in the
        // template's variables.
        FSM.FsmVariables.GetFsmObject(FSM_VAR_UNITVIEW).Value = this;
    }

    /// <summary>
    /// Returns the nearest teammate other than the unit itself. When there is none, it returns the
    /// unit itself if canself is true, and null otherwise.
    /// </summary>
    private CB_UnitObject GetAFriendlyTarget(bool canself)
    {
        CB_UnitObject[] enemies = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
        CB_UnitObject enemy = null;
        CGridUnit distance = CGridUnit.MaxValue;
        foreach (var unit in enemies)
        {
            if (!canself)
            {
                if (unit.m_id == this.unitObject.m_id)
                    continue;
            }

            // The id check here leaves self out of the distance search whatever canself is; self
            // enters only through the fallback below.
            if (unit.m_team == unitObject.m_team && unit.m_id != this.unitObject.m_id)
            {
                CGridUnit test = CGridVector.Distance(unit.m_position, unitObject.m_position);
                if (test < distance)
                {
                    distance = test;

                    enemy = unit;
                }
            }
        }

        if (enemy == null && canself)
            enemy = this.unitObject;

        return enemy;
    }

    /// <summary>
    /// Chooses an enemy, meaning any targetable unit from another team, by the configured rule;
    /// returns null when there is none.
    /// </summary>
    private CB_UnitObject GetATarget()
    {
        if (this.unitViewData.Target == ETarget.LEAST_DISTANCE)
        {
            CB_UnitObject[] enemies = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
            CB_UnitObject enemy = null;
            CGridUnit distance = CGridUnit.MaxValue;
            foreach (var unit in enemies)
            {
                if (unit.m_team != unitObject.m_team)
                {
                    CGridUnit test = CGridVector.Distance(unit.m_position, unitObject.m_position);
                    // Strictly less, so the first unit found wins ties.
                    if (test < distance)
                    {
                        distance = test;

                        enemy = unit;
                    }
                }
            }

            return enemy;
        }
        else if (this.unitViewData.Target == ETarget.LEAST_HP)
        {
            CB_UnitObject[] enemies = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
            CB_UnitObject enemy = null;
            float leastHp = float.MaxValue;
            foreach (var unit in enemies)
            {
                if (unit.m_team != unitObject.m_team)
                {
                    if (leastHp > unit.m_hp)
                    {
                        leastHp = unit.m_hp;

                        enemy = unit;
                    }
                }
            }

            return enemy;
        }
        else if (this.unitViewData.Target == ETarget.OPTIMAL)
        {
            CB_UnitObject[] enemies = CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits;
            CB_UnitObject enemy = null;

            // Starting at MinValue means the first enemy always sets a score, so an enemy is
            // returned whenever one exists.
            float bestScore = float.MinValue;
            foreach (var unit in enemies)
            {
                if (unit.m_team != unitObject.m_team)
                {
                    // Example with default weights: hp 1000 of HpMax 2000 at distance 8 gives
                    // 0.75*0.5 = 0.375, plus 0.5^3 = 0.125, plus (8/16)^3 = 0.125, for a score of
                    // 0.625. Any enemy 16 or more away gets no distance term.
                    float hpFraction = Mathf.Max(0, 1 - unit.m_hp / 4000f) * this.unitViewData.HpFraction;
                    float hpPercentFraction = Mathf.Pow(1 - (float)unit.m_hp / unit.GetStatus("HpMax").Int, 3) * this.unitViewData.HpPercentFraction;
                    float distanceFraction = Mathf.Pow(Mathf.Max(0, 16 - CGridVector.Distance( unit.m_position, unitObject.m_position).unit) / 16, 3) * this.unitViewData.DistanceFraction;
                    float score = hpFraction + hpPercentFraction + distanceFraction;
                    if (score>bestScore)
                    {
                        bestScore = score;
                        enemy = unit;
                    }
                }
            }
            return enemy;
        }

        // Reached only for a Target value outside the three handled ones.
        return null;
    }

    /// <summary>
    /// Stores the turn, resets the move limit, focuses the camera, shows the locator and waits for
    /// the FSM object to be active. It then sends ON_ACTION, updates the enemy panel and shared
    /// counters, and polls until WaitEnd clears the flag.
    /// </summary>
    protected override IEnumerator OnAction(CB_TurnData turnData)
    {
        this.turnData = turnData;
        // Set before the FSM starts, so an ActionEnd reached this turn is the only thing that
        // releases the loop below.
        WaitActionEnd = true;

        MoveCount = 0;

        yield return CB_Coroutine.StartNewCoroutine(CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine(this.transform.position));

        this.unitObject.unitView.hud.ShowLocator(true);

        // ON_ACTION is sent only once the FSM's GameObject is active in the hierarchy.
        while (!this.FSM.gameObject.activeInHierarchy)
        {
            Debug.Log("Wait FSM awake");
            yield return null;
        }


        FSM.SendEvent(FSM_EVENT_ON_ACTION);

        // The panel's first argument is true for any team other than Player1 and false for
        // Player1.
        if (this.unitObject.m_team != EB_Team.Player1)
        {
            CSingleton<CBUI_EnemyMovingPanel>.Instance.Show(true, true);
        }
        else
        {
            CSingleton<CBUI_EnemyMovingPanel>.Instance.Show(false, true);
        }

        CB_Coroutine_Utility.ActionNumber++;
        CB_Coroutine_Utility.ActionPhase = CB_Coroutine_Utility.EActionPhase.ACTION;
        CB_Coroutine_Utility.SubAction++;
        // SubAction is advanced twice here, while FSM_ActionEndCoro advances it once.
        CB_Coroutine_Utility.SubAction++;

        while (WaitActionEnd)
        {
            yield return null;
        }

        // Runs after the flag clears: the locator is hidden and the panel's first argument is set
        // to false.
        this.unitObject.unitView.hud.ShowLocator(false);

        CSingleton<CBUI_EnemyMovingPanel>.Instance.Show(false, true);
    }
}
