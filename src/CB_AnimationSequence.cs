using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#if ODIN_INSPECTOR
using Sirenix.OdinInspector;
#endif

public class CB_AnimationSequence : MonoBehaviour
{
    public delegate IEnumerator DRunEvent(IB_AnimationSequenceDriver actionAniamtion);

    public static class TimePhase
    {
        public const string START = "START";
        public const string ACTION_START = "ACTION_START";
        public const string EFFECT_ON = "EFFECT_ON";
        public const string HIT_TARGET = "HIT_TARGET";
        public const string END = "END";
        public const string CUSTOM = "CUSTOM";
        public const string NONE = "NONE";
        public const string PROJECTILE_SPAWN = "PROJECTILE_SPAWN";
        public const string FINAL = "FINAL";
        public const string ON_BUFF_ATTACH = "ON_BUFF_ATTACH";
        public const string ON_BUFF_DETACH = "ON_BUFF_DETACH";
        public const string ON_BUFF_TICK = "ON_BUFF_TICK";
        public const string ON_BUFF_TURN_START = "ON_BUFF_TURN_START";
        public const string ON_BUFF_TURN_END = "ON_BUFF_TURN_END";
        public const string ON_BUFF_SELF_TURN_START = "ON_BUFF_SELF_TURN_START";
        public const string ON_BUFF_SELF_TURN_END = "ON_BUFF_SELF_TURN_END";
        public const string ON_BUFF_BEFORE_UNIT_DEAD = "ON_BUFF_BEFORE_UNIT_DEAD";
        public const string ON_BUFF_AFTER_UNIT_DEAD = "ON_BUFF_AFTER_UNIT_DEAD";
        public const string ON_BUFF_BEFORE_DAMAGE = "ON_BUFF_BEFORE_DAMAGE";
        public const string ON_BUFF_BEFORE_BEING_DAMAGE = "ON_BUFF_BEFORE_BEING_DAMAGE";
        public const string ON_BUFF_AFTER_BEING_DAMAGE = "ON_BUFF_AFTER_BEING_DAMAGE";
        public const string ON_BUFF_AFTER_DAMAGE = "ON_BUFF_AFTER_DAMAGE";
        public const string ON_BUFF_BEFORE_ACTION = "ON_BUFF_BEFORE_ACTION";
        public const string ON_BUFF_AFTER_ACTION = "ON_BUFF_AFTER_ACTION";
        public const string ON_BUFF_TRIGGER = "ON_BUFF_TRIGGER";

        public static string[] AllTimePhase
        {
            get
            {
                return new string[]
                {
                    START,
                    END,
                    FINAL,
                    ACTION_START,
                    EFFECT_ON,
                    HIT_TARGET,
                    PROJECTILE_SPAWN,
                    ON_BUFF_ATTACH,
                    ON_BUFF_DETACH,
                    ON_BUFF_TICK,
                    ON_BUFF_TURN_START,
                    ON_BUFF_TURN_END,
                    ON_BUFF_SELF_TURN_START,
                    ON_BUFF_SELF_TURN_END,
                    ON_BUFF_BEFORE_UNIT_DEAD,
                    ON_BUFF_AFTER_UNIT_DEAD,
                    ON_BUFF_BEFORE_DAMAGE,
                    ON_BUFF_BEFORE_BEING_DAMAGE,
                    ON_BUFF_AFTER_BEING_DAMAGE,
                    ON_BUFF_AFTER_DAMAGE,
                    ON_BUFF_BEFORE_ACTION,
                    ON_BUFF_AFTER_ACTION,
                    ON_BUFF_TRIGGER,
                    NONE,
                    CUSTOM
                };
            }
        }
    }

    public enum Mode
    {
        SpawnOnPhase,
        CallbackOnPhase
    }

#if ODIN_INSPECTOR
    [ValueDropdown("AllTimePhase")]
#endif
    public string m_TimePhase = TimePhase.START;
    private static string[] AllTimePhase
    {
        get { return TimePhase.AllTimePhase; }
    }

#if ODIN_INSPECTOR
    [ShowIf("IsCustomTimePhase")]
#endif
    public string m_customTimePhase = string.Empty;
    public float m_TimeDelay = 0.0f;
    public Mode m_mode = Mode.SpawnOnPhase;
#if ODIN_INSPECTOR
    [ShowIf("IsSpawnMode")]
#endif
    public EAA_Position m_Position = EAA_Position.SELF;
#if ODIN_INSPECTOR
    [ShowIf("IsSpawnMode")]
#endif
    public EAA_BodyParts m_bodyParts = EAA_BodyParts.NONE;
#if ODIN_INSPECTOR
    [ShowIf("IsSpawnMode")]
#endif
    public bool m_ParentPosition = false;

    public List<DRunEvent> m_runEvent = new List<DRunEvent>();

    [Space(10)]
    [SerializeField]
    public CAA_TimePhaseSequence[] m_TimeSequence = new CAA_TimePhaseSequence[0];
    [SerializeField]
    public CAA_DamageTiming[] m_DamageTiming = new CAA_DamageTiming[0];
    [SerializeField]
    public CAA_AudioTiming[] m_AudioTiming = new CAA_AudioTiming[0];

    private class SubEventEnd
    {
        public bool ended = false;
    }

    public int UnitId
    {
        get { return _actionAniamtion.UnitId; }
    }
    public CB_UnitObject UnitBefore
    {
        get { return _actionAniamtion.UnitBefore; }
    }
    public CB_UnitObject UnitAfter
    {
        get { return _actionAniamtion.UnitAfter; }
    }

    public List<int> TargetIds
    {
        get
        {
            return _actionAniamtion.TargetIds;
        }
    }
    public List<CB_UnitObject> TargetsBefore
    {
        get
        {
            return _actionAniamtion.TargetsBefore;
        }
    }
    public List<CB_UnitObject> TargetsAfter
    {
        get
        {
            return _actionAniamtion.TargetsAfter;
        }
    }

    public CB_ActionNode ActionNode
    {
        get
        {
            return _actionAniamtion.ActionNode;
        }
    }
    public CB_TurnData BeforeTurnData
    {
        get
        {
            return _actionAniamtion.BeforeTurnData;
        }
    }
    public CB_TurnData AfterTurnData
    {
        get
        {
            return _actionAniamtion.AfterTurnData;
        }
    }
    public string TimePhaseNow
    {
        get
        {
            return _actionAniamtion.TimePhaseNow;
        }
    }

    private IB_AnimationSequenceDriver _actionAniamtion;

    public bool IsCustomTimePhase()
    {
        return m_TimePhase == TimePhase.CUSTOM;
    }

    public string GetTimePhase()
    {
        if (IsCustomTimePhase())
        {
            return m_customTimePhase;
        }
        return m_TimePhase;
    }

    bool IsSpawnMode()
    {
        return m_mode == Mode.SpawnOnPhase;
    }


    public IEnumerator Run(IB_AnimationSequenceDriver actionAniamtion)
    {
        _actionAniamtion = actionAniamtion;
        
        for (int i = 0; i < m_TimeSequence.Length; i++)
        {
            CB_Coroutine.StartNewCoroutine(_SetTimeSequenceDelay(m_TimeSequence[i].TimePhase, m_TimeSequence[i].CutsomPhase, m_TimeSequence[i].Time));
        }
        for (int i = 0; i < m_DamageTiming.Length; i++)
        {
            CB_Coroutine.StartNewCoroutine(_SetDamageTimingDelay(m_DamageTiming[i].ShowDamageNumber, m_DamageTiming[i].Time));
        }
        for (int i = 0; i < m_AudioTiming.Length; i++)
        {
            CB_Coroutine.StartNewCoroutine(_SetAudioSequence(m_AudioTiming[i].AudioClip, m_AudioTiming[i].Time));
        }

        if (m_TimeDelay > 0)
        {
            yield return new WaitForSeconds(m_TimeDelay);
        }

        if (m_runEvent != null)
        {
            List<SubEventEnd> subEvents = new List<SubEventEnd>();
            for (int i = 0; i < m_runEvent.Count; i++)
            {
                System.Collections.IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(m_runEvent[i](actionAniamtion));
                if (c.MoveNext())
                {
                    SubEventEnd tmp = new SubEventEnd();
                    CB_Coroutine.StartNewCoroutine(SubEvent(c, tmp));
                    subEvents.Add(tmp);
                }
            }

            WaitForEndOfFrame weof = new WaitForEndOfFrame();
            while (true)
            {
                bool AllEned = true;
                for (int i = 0; i < subEvents.Count; i++)
                {
                    if (false == subEvents[i].ended)
                    {
                        AllEned = false;
                        break;
                    }
                }

                if (false == AllEned)
                {
                    yield return weof;
                    continue;
                }
                break;
            }
        }

        yield break;
    }

    IEnumerator SubEvent(System.Collections.IEnumerator cor, SubEventEnd subevent)
    {
        yield return cor.Current;

        while (cor.MoveNext())
        {
            yield return cor.Current;
        }

        subevent.ended = true;
        yield break;
    }

    public void SetTimePhase(string timephase, string customPhase = "")
    {
        if (_actionAniamtion != null)
        {
            if (timephase == TimePhase.CUSTOM)
            {
                _actionAniamtion.SetTimePhase(customPhase);
            }
            else
            {
                _actionAniamtion.SetTimePhase(timephase);
            }
        }
    }

    IEnumerator _SetDamageTimingDelay(bool showDamageNumber, float time)
    {
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
        }

        PlayAllUnitDamageAnimation(showDamageNumber);
    }

    public void PlayUnitDamageAnimation(int unitid, bool showDamageNumber)
    {
        if (_actionAniamtion == null)
        {
            return;
        }

        CB_UnitObject unit = BeforeTurnData.m_worldData.GetUnitObject(unitid);
        _actionAniamtion.PlayUnitDamageAnimation(unit, showDamageNumber);
    }

    public void PlayAllUnitDamageAnimation(bool showDamageNumber)
    {
        for (int i = 0; i < _actionAniamtion.TargetsAfter.Count; i++)
        {
            _actionAniamtion.PlayUnitDamageAnimation(_actionAniamtion.TargetsAfter[i], showDamageNumber);
        }
    }

    IEnumerator _SetTimeSequenceDelay(string timephase, string customPhase, float time)
    {
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
        }

        SetTimePhase(timephase, customPhase);
    }

    IEnumerator _SetAudioSequence(AudioClip ac, float time)
    {
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
        }

        CGlobalManager.Instance.AudioManager.PlaySFX(ac);
    }
}
