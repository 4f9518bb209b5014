/*
 * Drives a buff's animation sequences and lifetime counters from buff parameters, and adds a
 * field-buff base and a view base used by it. CB_Buff_General builds its phase map, action node,
 * animation prefabs and duration info once in Setup_Buff_General, through OnSetup. Every lifecycle
 * override then calls SpawnEffect, which maps the current BuffPhase to a time-phase string and
 * runs SetTimePhase. That spawns prefabs and fires pending callback sequences, and waits for
 * "END". Duration and Times counters are decremented in the turn, tick and trigger hooks, and
 * reaching their limit calls Detach.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using IxriTro.Discription.Standard;
using CALDAREX;

/// <summary>
/// Acts as its own IB_AnimationSequenceDriver: the spawned sequences receive this buff and read its
/// unit, action node and time phase through the properties below.
/// </summary>
public abstract class CB_Buff_General : CB_Buff, IB_AnimationSequenceDriver
{
    protected CGeneralBuffInfo GeneralBuffInfo;
    protected CBuffDescData BuffDescData;
    public CB_ActionNode ActionNode { get { return _actionNode; } }
    public CB_TurnData AfterTurnData { get { return _afterTurnData; } }
    public CB_TurnData BeforeTurnData { get { return _beforeTurnData; } }
    /// <summary>
    /// Each of these three target properties builds a new one-element list on every access, so a
    /// buff always targets only its own unit.
    /// </summary>
    public List<int> TargetIds { get { return new List<int>() { UnitId }; } }
    public List<CB_UnitObject> TargetsAfter { get { return new List<CB_UnitObject>() { UnitAfter }; } }
    public List<CB_UnitObject> TargetsBefore { get { return new List<CB_UnitObject>() { UnitBefore }; } }
    public string TimePhaseNow { get { return _timePhaseNow; } }
    public CB_UnitObject UnitAfter { get { return _unitAfter; } }
    public CB_UnitObject UnitBefore { get { return _unitBefore; } }
    public int UnitId { get { return _unitid; } }

    CB_ActionNode _actionNode;
    CB_TurnData _afterTurnData;
    CB_TurnData _beforeTurnData;

    /// <summary>
    /// Starts as "NONE" and is reset to "NONE" before each effect run; SpawnEffectCorr waits for it
    /// to become "END".
    /// </summary>
    string _timePhaseNow = "NONE";
    CB_UnitObject _unitAfter;
    CB_UnitObject _unitBefore;
    int _unitid;

    /// <summary>
    /// Sequences in CallbackOnPhase mode that were spawned earlier and are waiting for SetTimePhase
    /// to reach their phase; each runs once and is then removed.
    /// </summary>
    List<CB_AnimationSequence> callbacks = new List<CB_AnimationSequence>();
    /// <summary>
    /// Filled in Setup_Buff_General; a BuffPhase missing from this map makes SpawnEffect do
    /// nothing.
    /// </summary>
    Dictionary<EBuffPhase, string> buffPhaseTimePhaseMap = new Dictionary<EBuffPhase, string>();
    /// <summary>
    /// SpawnOnPhase sequences loaded from the buff parameters at setup; they stay in the list, so
    /// they can spawn again each time their phase comes round.
    /// </summary>
    List<CB_AnimationSequence> SequencePrefabs_Data = new List<CB_AnimationSequence>();

    public void PlayUnitDamageAnimation(CB_UnitObject unit, bool showDamageNumber)
    {
        if (showDamageNumber == false)
        {
            unit.unitView.reference.animationHelper.PlayDamage(null);
        }
        else
        {
            UnityEngine.Debug.Log("TODO: BUFF DAMAGE NUMBER");
            unit.unitView.reference.animationHelper.PlayDamage(null);
        }
    }

    /// <summary>
    /// Records the phase, fires matching pending callbacks, then spawns matching prefabs. Callbacks
    /// saved by the spawns in this call were added after the copy was taken, so they wait for a
    /// later call with their phase.
    /// </summary>
    public void SetTimePhase(string timephase)
    {
        _timePhaseNow = timephase;
        // Iterates a copy because matching entries are removed from callbacks inside the loop.
        CB_AnimationSequence[] callBackCopy = callbacks.ToArray();
        for (int i = 0; i < callBackCopy.Length; i++)
        {
            if (callBackCopy[i].GetTimePhase() == timephase)
            {

                CB_Coroutine.StartNewCoroutine(callBackCopy[i].Run(this));
                callbacks.Remove(callBackCopy[i]);
            }
        }
        for (int i = 0; i < SequencePrefabs_Data.Count; i++)
        {
            if (SequencePrefabs_Data[i].GetTimePhase() == timephase)
            {
                // Position decides where a prefab spawns; a position other than these three spawns
                // nothing.
                if (SequencePrefabs_Data[i].m_Position == EAA_Position.ALL_TARGETS)
                {
                    // TargetsAfter always holds only UnitAfter, so this loop makes exactly one
                    // spawn.
                    for (int j = 0; j < TargetsAfter.Count; j++)
                    {
                        CheckAndSaveCallback(CB_AnimationSequenceUtility.SpawnSequenceAtUnit(this, TargetsAfter[j], SequencePrefabs_Data[i]));
                    }
                }
                else if (SequencePrefabs_Data[i].m_Position == EAA_Position.SELF)
                {
                    CheckAndSaveCallback(CB_AnimationSequenceUtility.SpawnSequenceAtUnit(this, UnitAfter, SequencePrefabs_Data[i]));
                }
                else if (SequencePrefabs_Data[i].m_Position == EAA_Position.ACTION_POSITION)
                {
                    CheckAndSaveCallback(CB_AnimationSequenceUtility.SpawnSequenceAt(this, ActionNode.m_actionPosition, SequencePrefabs_Data[i]));
                }
            }
        }
    }
    /// <summary>
    /// Only components in CallbackOnPhase mode are kept. SpawnOnPhase components are not tracked
    /// after spawning.
    /// </summary>
    private void CheckAndSaveCallback(CB_AnimationSequence asq)
    {
        // Checks every CB_AnimationSequence component on the spawned object, not only the one
        // returned, so one prefab can register several callbacks.
        CB_AnimationSequence[] rscripts = asq.GetComponents<CB_AnimationSequence>();
        for (int j = 0; j < rscripts.Length; j++)
        {
            if (rscripts[j].m_mode == CB_AnimationSequence.Mode.CallbackOnPhase)
            {
                callbacks.Add(rscripts[j]);
            }
        }
    }
    /// <summary>
    /// Entry point for all lifecycle hooks; uses whatever BuffPhase is current when called.
    /// </summary>
    protected void SpawnEffect()
    {
        if (buffPhaseTimePhaseMap.ContainsKey(BuffPhase))
        {
            CB_Coroutine_Utility.Next(SpawnEffectCorr(BuffPhase));
        }
    }
    /// <summary>
    /// Runs the phase only if at least one stored prefab or pending callback uses it. count stops
    /// at 2, because each loop breaks on its first match.
    /// </summary>
    private IEnumerator SpawnEffectCorr(EBuffPhase bp)
    {
        var timephase = buffPhaseTimePhaseMap[bp];
        var count = 0;

        for (int i = 0; i < SequencePrefabs_Data.Count; i++)
        {
            if (timephase == SequencePrefabs_Data[i].GetTimePhase())
            {
                count++;
                break;
            }
        }

        for (int i = 0; i < callbacks.Count; i++)
        {
            if (timephase == callbacks[i].GetTimePhase())
            {
                count++;
                break;
            }
        }

        if (count > 0)
        {
            // Resetting to "NONE" first makes sure that an "END" left over from an earlier run
            // cannot end the wait below at once.
            _timePhaseNow = "NONE";
            SetTimePhase(timephase);
            // Yields each frame until SetTimePhase("END") is called; if that call never comes,
            // this coroutine keeps waiting.
            while (_timePhaseNow != "END")
            {
                yield return 0;
            }
        }
    }
    protected void Setup_Buff_General()
    {
        buffPhaseTimePhaseMap[EBuffPhase.ATTACH] = "ON_BUFF_ATTACH";
        buffPhaseTimePhaseMap[EBuffPhase.DETACH] = "ON_BUFF_DETACH";
        buffPhaseTimePhaseMap[EBuffPhase.AFTER_UNIT_DEAD] = "ON_BUFF_AFTER_UNIT_DEAD";
        buffPhaseTimePhaseMap[EBuffPhase.BEFORE_UNIT_DEAD] = "ON_BUFF_BEFORE_UNIT_DEAD";
        buffPhaseTimePhaseMap[EBuffPhase.TICK] = "ON_BUFF_TICK";
        buffPhaseTimePhaseMap[EBuffPhase.TURN_START] = "ON_BUFF_TURN_START";
        buffPhaseTimePhaseMap[EBuffPhase.TURN_END] = "ON_BUFF_TURN_END";
        buffPhaseTimePhaseMap[EBuffPhase.BEFORE_BEING_DAMAGE] = "ON_BUFF_BEFORE_BEING_DAMAGE";
        buffPhaseTimePhaseMap[EBuffPhase.AFTER_BEING_DAMAGE] = "ON_BUFF_AFTER_BEING_DAMAGE";
        buffPhaseTimePhaseMap[EBuffPhase.AFTER_DAMAGE] = "ON_BUFF_AFTER_DAMAGE";
        buffPhaseTimePhaseMap[EBuffPhase.BEFORE_DAMAGE] = "ON_BUFF_BEFORE_DAMAGE";
        buffPhaseTimePhaseMap[EBuffPhase.SELF_TURN_END] = "ON_BUFF_SELF_TURN_END";
        buffPhaseTimePhaseMap[EBuffPhase.SELF_TURN_START] = "ON_BUFF_SELF_TURN_START";
        // The self-action phases map to strings without "SELF", so sequence data must use
        // "ON_BUFF_BEFORE_ACTION" and "ON_BUFF_AFTER_ACTION".
        buffPhaseTimePhaseMap[EBuffPhase.BEFORE_SELF_ACTION] = "ON_BUFF_BEFORE_ACTION";
        buffPhaseTimePhaseMap[EBuffPhase.AFTER_SELF_ACTION] = "ON_BUFF_AFTER_ACTION";
        buffPhaseTimePhaseMap[EBuffPhase.ON_TRIGGER] = "ON_BUFF_TRIGGER";

        // The action node, the animation data, GeneralBuffInfo and BuffDescData are all read from
        // the same buffData.m_param.
        _actionNode = CSON.FromCSON<CB_ActionNode>(buffData.m_param);
        _unitid = unitObject.m_id;
        // Before and after units are the same object here, so both views of the unit are the
        // buff's owner.
        _unitBefore = unitObject;
        _unitAfter = unitObject;


        CB_AA_General.ActionData data = CB_AA_General.LoadActionAnimationData(buffData.m_param);
        if (data != null
            && data.Animation != null
            && data.Animation.Sequence != null)

        {
            for (int i = 0; i < data.Animation.Sequence.Length; i++)
            {
                CB_AnimationSequence[] rt =
                CB_AnimationSequenceUtility.LoadAnimationSequence(data.Animation.Sequence[i]);
                for (int j = 0; j < rt.Length; j++)
                {
                    // Only SpawnOnPhase sequences are stored as prefabs to spawn. Callback-mode
                    // ones come in later through CheckAndSaveCallback.
                    if (rt[j].m_mode == CB_AnimationSequence.Mode.SpawnOnPhase)
                    {
                        SequencePrefabs_Data.Add(rt[j]);
                    }
                }
            }
        }

        GeneralBuffInfo = CSON.FromCSON<CGeneralBuffInfo>(buffData.m_param);
        //将原本个传入Duration转换成CGeneralBuffInfo
        if (buffData.m_param.ContainsKey(CGeneralBuffInfo.EDurationType.Tick.ToString()))
        {
            GeneralBuffInfo.DurationType = CGeneralBuffInfo.EDurationType.Tick;
            GeneralBuffInfo.Duration = buffData.m_param.GetInt(CGeneralBuffInfo.EDurationType.Tick.ToString(), 0);
        }
        if (buffData.m_param.ContainsKey(CGeneralBuffInfo.EDurationType.Turn.ToString()))
        {
            GeneralBuffInfo.DurationType = CGeneralBuffInfo.EDurationType.Turn;
            GeneralBuffInfo.Duration = buffData.m_param.GetInt(CGeneralBuffInfo.EDurationType.Turn.ToString(), 0);
        }
        //原本df有些Times是传入为"Times: XX"
        if (buffData.m_param.ContainsKey("Times"))
        {
            // A "Times" key always turns on the trigger-count limit, even when its value is 0.
            GeneralBuffInfo.Times = buffData.m_param.GetInt("Times", 0);
            GeneralBuffInfo.TimesLimit = true;
        }


        BuffDescData = CActionReader.ReadBuffDescData(buffData.m_param);
    }
    /// <summary>
    /// Switches BuffPhase to ON_TRIGGER only for the SpawnEffect call, so "ON_BUFF_TRIGGER" effects
    /// play, then restores the previous phase.
    /// </summary>
    public void Triggered()
    {
        EBuffPhase currentbp;
        currentbp = BuffPhase;
        BuffPhase = EBuffPhase.ON_TRIGGER;
        SpawnEffect();
        BuffPhase = currentbp;
        if (GeneralBuffInfo.DurationType == CGeneralBuffInfo.EDurationType.Turn
            || GeneralBuffInfo.DurationType == CGeneralBuffInfo.EDurationType.Tick)
        {
            // Duration is only checked here, never decremented; the turn and tick hooks count it
            // down.
            if (GeneralBuffInfo.Duration <= 0)
            {
                Detach();
            }
        }
        if (GeneralBuffInfo.TimesLimit == true)
        {
            // Each trigger uses one charge: with Times 3, the third call brings it to 0 and
            // detaches.
            GeneralBuffInfo.Times--;
            if (GeneralBuffInfo.Times <= 0)
            {
                Detach();
            }
        }
    }


    #region --- Override Method: BuffBehavior ---
    protected override void OnSetup()
    {
        Setup_Buff_General();
    }
    protected override void OnAttach()
    {
        // The attach effect is spawned before any replacement detaches other buffs.
        SpawnEffect();
        //不允許同時存在兩個相同 ID 的 Buff
        if (GeneralBuffInfo.ReplaceType == CGeneralBuffInfo.EReplaceType.ByBuffId)
        {
            // Only buffs of the same class on this unit are considered; this instance is skipped
            // by comparing buff instance IDs.
            List<CB_BuffData> buffs = GetBuffOnUnit(unitObject, GetBuffClassName());
            string id = GeneralBuffInfo.Id;
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i].m_buff.buffData.m_buffInstanceID != this.buffData.m_buffInstanceID
                   && buffs[i].m_buff.buffData.m_param.GetString("Id", string.Empty) == id)
                {
                    buffs[i].m_buff.Detach();
                }
            }
        }
        //如果設定是以 Type 作為判斷依據，則在產生新 Buff 時，立即清除其他所有 Buff
        else if (GeneralBuffInfo.ReplaceType == CGeneralBuffInfo.EReplaceType.ByType)
        {
            // ByType removes every other buff of this class on the unit whatever its Id; with
            // None, nothing is removed.
            List<CB_BuffData> buffs = GetBuffOnUnit(unitObject, GetBuffClassName());
            string id = GeneralBuffInfo.Id;
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i].m_buff.buffData.m_buffInstanceID != this.buffData.m_buffInstanceID)
                {
                    buffs[i].m_buff.Detach();
                }
            }
        }

    }
    protected override void OnDetach()
    {
        SpawnEffect();
        // Only the BUFF category refreshes the HUD after detaching; other categories just play the
        // detach effect.
        if (BuffDescData.Category != CBuffDescData.CategoryType.BUFF)
        {
            return;
        }
        // The unit is cloned now, and the HUD update uses that clone when the scheduled coroutine
        // runs.
        CB_Coroutine_Utility.Next(WaitUpdateHud(unitObject.Clone()));
    }
    protected override void OnBeforeUnitDead()
    {
        SpawnEffect();
    }
    protected override void OnAfterUnitDead()
    {
        SpawnEffect();
    }
    protected override IEnumerator OnBeforeSelfAction(CB_ActionNode actionNode)
    {
        SpawnEffect();
        yield break;
    }
    protected override IEnumerator OnAfterSelfAction(CB_ActionNode actionNode)
    {
        SpawnEffect();
        yield break;
    }
    protected override IEnumerator OnBeforeAnyUnitAction(CB_UnitObject unit, CB_ActionNode actionNode)
    {
        SpawnEffect();

        yield break;
    }
    protected override IEnumerator OnAfterAnyUnitAction(CB_UnitObject unit, CB_ActionNode actionNode)
    {
        SpawnEffect();

        yield break;
    }
    /// <summary>
    /// With a Turn duration counted at Start, Duration 2 drops to 1 on the first self turn start
    /// and to 0 on the second, which detaches.
    /// </summary>
    protected override IEnumerator OnSelfTurnStart()
    {
        SpawnEffect();

        if (GeneralBuffInfo.DurationType == CGeneralBuffInfo.EDurationType.Turn
            && GeneralBuffInfo.TriggerTime == CGeneralBuffInfo.ETriggerPeriod.Start)
        {
            GeneralBuffInfo.Duration--;
            if (GeneralBuffInfo.Duration <= 0)
            {
                Detach();
            }
        }

        yield break;
    }
    protected override IEnumerator OnSelfTurnEnd()
    {
        SpawnEffect();
        if (GeneralBuffInfo.DurationType == CGeneralBuffInfo.EDurationType.Turn
            && GeneralBuffInfo.TriggerTime == CGeneralBuffInfo.ETriggerPeriod.End)
        {
            GeneralBuffInfo.Duration--;
            if (GeneralBuffInfo.Duration <= 0)
            {
                Detach();
            }
        }
        // Tick durations counted at End are not decremented here; this only removes a buff whose
        // count a tick has already brought to 0 or below.
        if (GeneralBuffInfo.DurationType == CGeneralBuffInfo.EDurationType.Tick
            && GeneralBuffInfo.TriggerTime == CGeneralBuffInfo.ETriggerPeriod.End
            && GeneralBuffInfo.Duration <= 0)
        {
            Detach();
        }

        yield break;
    }

    protected override IEnumerator OnTurnStart()
    {
        SpawnEffect();
        yield break;
    }
    protected override IEnumerator OnTurnEnd()
    {
        SpawnEffect();
        yield break;
    }
    protected override IEnumerator OnTick()
    {
        SpawnEffect();

        // Tick at Start: Duration 2 detaches on the second tick.
        if (GeneralBuffInfo.DurationType == CGeneralBuffInfo.EDurationType.Tick
            && GeneralBuffInfo.TriggerTime == CGeneralBuffInfo.ETriggerPeriod.Start)
        {
            GeneralBuffInfo.Duration--;
            if (GeneralBuffInfo.Duration <= 0)
            {
                Detach();
            }
        }
        if (GeneralBuffInfo.DurationType == CGeneralBuffInfo.EDurationType.Tick
            && GeneralBuffInfo.TriggerTime == CGeneralBuffInfo.ETriggerPeriod.End)
        {
            GeneralBuffInfo.Duration--;
            if (GeneralBuffInfo.Duration <= -1)
            {
                Detach();
            }
        }
        yield break;
    }

    protected override void OnBeforeDamage(CB_UnitObject target, CB_DamageInfo damageSource)
    {
        SpawnEffect();
    }
    protected override void OnBeforeBeingDamage(CB_UnitObject damager, CB_DamageInfo damageSource)
    {
        SpawnEffect();
    }
    protected override void OnAfterBeingDamage(CB_UnitObject damager, CB_DamageInfo damageSource)
    {
        SpawnEffect();
    }
    protected override void OnAfterDamage(CB_UnitObject target, CB_DamageInfo damageSource)
    {
        SpawnEffect();
    }
    #endregion

    #region --- Property: Uility ---
    /// <summary>
    /// Attaches every buff described in BuffArrays, or in the "Buff" array of this buff's
    /// parameters when none is given, with this buff's unit as the source.
    /// </summary>
    protected void AttachBuffToTargets(CB_UnitObject target, CSON BuffArrays = null, CSON Param = null)
    {
        CSON Buffs = BuffArrays;
        if (Buffs == null)
        {
            Buffs = buffData.m_param.GetArray("Buff");
        }
        CSON ActionNodeDatas;
        // Round-tripping through CB_ActionNode keeps only the action node fields of the
        // parameters; without "m_actionPosition", no action data is passed on.
        if (buffData.m_param.ContainsKey("m_actionPosition") == true)
        {
            ActionNodeDatas = CSON.ToCSON<CB_ActionNode>(CSON.FromCSON<CB_ActionNode>(buffData.m_param));
        }
        else
        {
            ActionNodeDatas = new CSON();
        }

        if (Param != null)
        {
            // Values from Param are merged into the action data, and that result is appended to
            // every child buff's parameters.
            ActionNodeDatas.RepaceElement(Param);
        }

        for (int i = 0; i < Buffs.Count; i++)
        {
            CSON buffcson = Buffs[i].Object;
            CBuffDescData data = CActionReader.ReadBuffDescData(buffcson);

            // Entries whose description has no type are skipped.
            if (!string.IsNullOrEmpty(data.type))
            {
                //生成傳入Buff的CSON
                CSON buffcsonOFF = data.param.Clone();
                buffcsonOFF.AddCSON(ActionNodeDatas);
                // A target value outside these four attaches nothing. For ENEMY and ALLY, the same
                // buffcsonOFF object is passed to each matching unit.
                if (data.target == CBuffDescData.Target.SELF)
                    unitObject.AttachBuff(unitObject, data.type, buffcsonOFF);
                else if (data.target == CBuffDescData.Target.TARGET)
                    target.AttachBuff(unitObject, data.type, buffcsonOFF);
                else if (data.target == CBuffDescData.Target.ENEMY)
                {
                    // Picks units by comparing m_team with this buff's unit, over all active
                    // targetable units in the world data.
                    foreach (var tar in CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits)

                    {
                        if (tar.m_team != unitObject.m_team)
                        {
                            tar.AttachBuff(unitObject, data.type, buffcsonOFF);
                        }
                    }
                }
                else if (data.target == CBuffDescData.Target.ALLY)
                {
                    foreach (var tar in CSingleton<CB_Manager>.Instance.WorldData.m_activeTargetableUnits)
                    {

                        if (tar.m_team == unitObject.m_team)
                        {
                            tar.AttachBuff(unitObject, data.type, buffcsonOFF);
                        }
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Caches the default sprite board across all instances after the first lookup; custom boards
    /// are fetched on every call.
    /// </summary>
    static CSpriteBoard BuffSpriteBoard = null;
    public const string DEFAULT_BUFF_ICON_SPRITE_BOARD_ASSET_ID = "_sprite_BuffIcon";
    /// <summary>
    /// Returns null for non-BUFF categories, so those buffs show no icon.
    /// </summary>
    public override CIcon GetIcon()
    {
        if (BuffDescData.Category != CBuffDescData.CategoryType.BUFF)
        {
            return null;
        }
        var icon = new CIcon();
        //Set icon
        if ( BuffDescData.IconSpriteBoard != DEFAULT_BUFF_ICON_SPRITE_BOARD_ASSET_ID)
        {
            var sb = CAssetLoader.GetAsset<CSpriteBoard>(BuffDescData.IconSpriteBoard);
            icon.Icon = sb.GetASpriteById(BuffDescData.Icon);
        }
        else
        {
            //Set the default icon sprite board:
            if(BuffSpriteBoard == null)
            BuffSpriteBoard = CAssetLoader.GetAsset<CSpriteBoard>(DEFAULT_BUFF_ICON_SPRITE_BOARD_ASSET_ID);
            icon.Icon = BuffSpriteBoard.GetASpriteById(BuffDescData.Icon);
        }


        //Set count text
        if (GeneralBuffInfo.TimesLimit == true)
        {
            icon.DurationType = CIcon.EDurationType.Times;
            icon.text = "x" + GeneralBuffInfo.Times;
        }
        else if (GeneralBuffInfo.DurationType == CGeneralBuffInfo.EDurationType.Tick)
        {
            icon.DurationType = CIcon.EDurationType.Tick;
            icon.text = GeneralBuffInfo.Duration.ToString();
        }
        else if (GeneralBuffInfo.DurationType == CGeneralBuffInfo.EDurationType.Turn)
        {
            icon.DurationType = CIcon.EDurationType.Turn;
            icon.text = GeneralBuffInfo.Duration.ToString();
        }

        return icon;
    }
    /// <summary>
    /// Refreshes the HUD of the unit passed in, a clone taken in OnDetach, then ends at once.
    /// </summary>
    protected IEnumerator WaitUpdateHud(CB_UnitObject unit)
    {
        unit.unitView.UpdateHud(unit);
        yield break;
    }


    /// <summary>
    /// Filled from buff parameters by CSON; as with any C# enum, a field left unset holds the first
    /// member: ByBuffId, None or End.
    /// </summary>
    public class CGeneralBuffInfo
    {
        public EDurationType DurationType;
        public ETriggerPeriod TriggerTime;
        public EReplaceType ReplaceType;
        public int Duration;
        /// <summary>
        /// When true, Times counts the triggers left and takes priority over Duration in the icon
        /// text.
        /// </summary>
        public bool TimesLimit;
        public int Times;
        public string Id;
        public enum EReplaceType
        {
            ByBuffId,
            ByType,
            None
        }

        public enum EDurationType
        {
            None,
            Tick,
            Turn
        }

        public enum ETriggerPeriod
        {
            End,
            Start,
        }
    }
}
#region === CB_FieldBuff_General ===
/// <summary>
/// Field-level buff base that creates view objects from its parameters, forwards custom events to
/// them, and ends the battle either with a result or by going to the lobby.
/// </summary>
public abstract class CB_FieldBuff_General : CB_FieldBuff
{
    protected CGeneralFieldBuffInfo GeneralFieldBuffInfo;
    protected List<CB_FieldBuffView> FieldBuffView = new List<CB_FieldBuffView>();

    protected override void OnAttach()
    {
        base.OnAttach();
        // Parsed on attach, after base.OnAttach, so Win and Lose rely on OnAttach having run.
        GeneralFieldBuffInfo = CSON.FromCSON<CGeneralFieldBuffInfo>(fieldBuffData.m_param);

        for (int i = 0; i < GeneralFieldBuffInfo.FieldBuffView.Count; i++)
        {
            // Null prefabs are skipped, and only instances that have a CB_FieldBuffView component
            // are kept and receive BaseOnAttach.
            if (GeneralFieldBuffInfo.FieldBuffView[i] == null)
            {
                continue;
            }

            var newFieldBuffView = UnityEngine.MonoBehaviour.Instantiate(GeneralFieldBuffInfo.FieldBuffView[i]).GetComponent<CB_FieldBuffView>();
            if (newFieldBuffView != null)
            {
                newFieldBuffView.BaseOnAttach();
                FieldBuffView.Add(newFieldBuffView);
            }
        }

        if (fieldBuffData.m_param.ContainsKey("CardRandomSeed") == true)
        {
            // The key is known to exist here, so 456 is only the GetInt fallback value.
            CSingleton<CB_Manager>.Instance.ResetCardRandom(fieldBuffData.m_param.GetInt("CardRandomSeed", 456));
        }

    }

    /// <summary>
    /// Passes the event to the views in list order, yielding all of one view's steps before
    /// starting the next view.
    /// </summary>
    protected override IEnumerator OnCustomEvent(string eventName, CSON param)
    {
        for (int i = 0; i < FieldBuffView.Count; i++)
        {
            IEnumerator seamless = CB_Coroutine.StartSeamlessCoroutine(FieldBuffView[i].BaseOnCustomEvent(eventName, param));
            while (seamless.MoveNext())
            {
                yield return seamless.Current;
            }
        }
    }

    /// <summary>
    /// "Result" ends through the manager's Win; "Lobby" bumps the coroutine counters and schedules
    /// the lobby load; any other value does nothing.
    /// </summary>
    protected void Win()
    {
        if (GeneralFieldBuffInfo.LastWaveAction == "Result")
        {
            CSingleton<CB_Manager>.Instance.Win();
        }


        if (GeneralFieldBuffInfo.LastWaveAction == "Lobby")
        {
            CB_Coroutine_Utility.ActionNumber++;

            CB_Coroutine_Utility.SubAction++;
            CB_Coroutine_Utility.Next(WaitLoadLobby());
        }
    }

    /// <summary>
    /// Same branching as Win, but "Result" calls the manager's Lose.
    /// </summary>
    protected void Lose()
    {
        if (GeneralFieldBuffInfo.LastWaveAction == "Result")
        {
            CSingleton<CB_Manager>.Instance.Lose();
        }

        if (GeneralFieldBuffInfo.LastWaveAction == "Lobby")
        {
            CB_Coroutine_Utility.ActionNumber++;
            CB_Coroutine_Utility.SubAction++;
            CB_Coroutine_Utility.Next(WaitLoadLobby());
        }
    }

    /// <summary>
    /// Waits one second, measured in scaled time, then resets game time and locks the time scale at
    /// 1 before loading the lobby.
    /// </summary>
    IEnumerator WaitLoadLobby()
    {
        yield return new WaitForSeconds(1.0f);
        CB_Manager.GameTime.ResetAll();
        CB_Manager.GameTime.LockTimeScale = true;
        CB_Manager.GameTime.trueTimeScale = 1;
        CGlobalManager.Lobby.load();
    }

    /// <summary>
    /// Tints the scene, reveals each unit view in turn with the camera on it, then untints and
    /// returns the camera to the current unit.
    /// </summary>
    protected IEnumerator WaitSpawnUnitAnim(List<CB_UnitView> uvs)
    {
        C4_EnviromentGraphicsManager enviGraphicsManager = CSingleton<C4_EnviromentGraphicsManager>.Instance;
        
        // A pale violet tint, roughly RGB 0.93, 0.90, 1.0, reached over 0.2 seconds.
        Color toColor = new Color(236f / 255, 230f / 255, 1);
        float duration = 0.2f;
        // The fraction grows by deltaTime/0.2 each frame and the loop stops below 1, so the exact
        // color is set afterwards.
        for (float darkenT01 = 0; darkenT01 < 1; darkenT01 += Time.deltaTime / duration)
        {
            enviGraphicsManager.globalSystemEnviTintColor = Color.Lerp(Color.white, toColor, darkenT01);
            yield return null;
        }
        enviGraphicsManager.globalSystemEnviTintColor = toColor;


        for (int i = 0; i < uvs.Count; i++)
        {
            yield return CB_Coroutine.StartNewCoroutine(CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine(uvs[i].transform.position));
            uvs[i].gameObject.SetActive(true);
            // The 0.2 second pause comes only between units, not after the last one; an empty list
            // only tints and untints.
            if (i == uvs.Count - 1) break;
            yield return new WaitForSeconds(0.2f);
        }


        for (float darkenT01 = 0; darkenT01 < 1; darkenT01 += Time.deltaTime / duration)
        {
            enviGraphicsManager.globalSystemEnviTintColor = Color.Lerp(toColor, Color.white, darkenT01);
            yield return null;
        }
        enviGraphicsManager.globalSystemEnviTintColor = Color.white;

        yield return CB_Coroutine.StartNewCoroutine
            (CSingleton<CB_Camera>.Instance.FocusCenterPointCoroutine(CSingleton<CB_Manager>.Instance.m_currentUnit.unitView.transform.position));
        // The SP display is refreshed only when the queue UI and the current turn data both exist.
        if (CSingleton<CBUI_UnitQueue>.Instance != null && CSingleton<CB_Manager>.Instance.m_currentTurnData != null)
        {
            CSingleton<CBUI_UnitQueue>.Instance.SetSPUsing(CSingleton<CB_Manager>.Instance.m_currentTurnData, CSingleton<CB_Manager>.Instance.m_currentUnit, CSingleton<CB_Manager>.Instance.m_currentTurnData.m_currentSP, 0);
        }

    }

    protected class CGeneralFieldBuffInfo
    {
        public List<GameObject> FieldBuffView = new List<GameObject>();
        /// <summary>
        /// Defaults to "Result", so Win and Lose report a result unless the parameters say "Lobby".
        /// </summary>
        public string LastWaveAction = "Result";
    }
}
#endregion

#region === CB_FieldBuffView ===
/// <summary>
/// Base for objects spawned by CB_FieldBuff_General; the public Base methods call the protected
/// virtual hooks that subclasses override.
/// </summary>
public abstract class CB_FieldBuffView : MonoBehaviour
{
    protected virtual void OnAttach() { }
    public void BaseOnAttach()
    {
        OnAttach();
    }

    protected virtual IEnumerator OnCustomEvent(string eventName, CSON param)
    {
        yield break;
    }

    /// <summary>
    /// Drains the hook's enumerator, re-yielding each value, so the caller can step through it
    /// inside its own coroutine.
    /// </summary>
    public IEnumerator BaseOnCustomEvent(string eventName, CSON param)
    {
        IEnumerator seamless = CB_Coroutine.StartSeamlessCoroutine(OnCustomEvent(eventName, param));
        while (seamless.MoveNext())
        {
            yield return seamless.Current;
        }
    }

    private void Start()
    {

    }

    private void Update()
    {

    }
}
#endregion
