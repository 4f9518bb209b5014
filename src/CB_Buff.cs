/*
 * Defines the base for status effects on a battle unit: Create turns a type name into a concrete
 * subclass, Setup binds it to a unit and its buff data, and public wrappers run the protected
 * virtual hooks. Wrappers record the hook being run in BuffPhase, so an override can tell which
 * event it is handling. A dead flag, set once BaseOnDetach has run, makes most wrappers skip their
 * hooks and makes Setup and Detach do nothing. Static helpers scan a unit's buff data list to find
 * or count buffs by class name or by the Id parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses override only the hooks they need; every default hook does nothing or yields nothing.
/// </summary>
public abstract class CB_Buff {

    /// <summary>
    /// Values the wrappers store in BuffPhase while a hook runs.
    /// </summary>
    public enum EBuffPhase {
        ATTACH,
        DETACH,
        BEFORE_UNIT_DEAD,
        AFTER_UNIT_DEAD,
        SELF_TURN_START,
        SELF_TURN_END,
        TURN_START,
        TURN_END,
        TICK,
        GET_STATUS,
        BEFORE_DAMAGE,
        BEFORE_BEING_DAMAGE,
        AFTER_BEING_DAMAGE,
        AFTER_DAMAGE,
        BEFORE_SELF_ACTION,
        AFTER_SELF_ACTION,
        BEFORE_ANY_UNIT_ACTION,
        AFTER_ANY_UNIT_ACTION,
        ON_TRIGGER,
        CUSTOM_EVENT
    }

    /// <summary>
    /// Public and written by each wrapper; the synchronous wrappers put the earlier value back
    /// afterwards, while the turn, tick and custom-event coroutines leave theirs in place.
    /// </summary>
    public EBuffPhase BuffPhase;

    /// <summary>
    /// Set only by BaseOnDetach and never cleared, so a detached buff stays inert for good.
    /// </summary>
    bool dead = false;

    /// <summary>
    /// Assigned by Setup and read through unitObject and buffData; null until Setup runs.
    /// </summary>
    private CB_UnitObject _unitObject;
    private int _buffID;
    private CB_BuffData _buffData;

    public abstract string GetBuffClassName();

    //------------------------------------------ STATIC ------------------------------------------//

    static Dictionary<string, int> buffIndices;

    /// <summary>
    /// Maps a type name to a new instance of the matching subclass; the match is exact and
    /// case-sensitive, so "Heal" yields CB_Buff_Heal while "heal" falls through.
    /// </summary>
    public static CB_Buff Create (string TypeName) {
        switch (TypeName) {
            case "AttackChange":
                return new CB_Buff_AttackChange();
            case "BuffCondition":
                return new CB_Buff_BuffCondition();
            case "Channel":
                return new CB_Buff_Channel();
            case "CustomEvent":
                return new CB_Buff_CustomEvent();
            case "Damage":
                return new CB_Buff_Damage();
            case "DamageReduction":
                return new CB_Buff_DamageReduction();
            case "Dialog":
                return new CB_Buff_Dialog();
            case "DoAction":
                return new CB_Buff_DoAction();
            case "DrawCardOfUsed":
                return new CB_Buff_DrawCardOfUsed();
            case "Empty":
                return new CB_Buff_Empty();
            case "Flame":
                return new CB_Buff_Flame();
            case "Freeze":
                return new CB_Buff_Freeze();
            case "Heal":
                return new CB_Buff_Heal();
            case "Kill":
                return new CB_Buff_Kill();
            case "KnockBack":
                return new CB_Buff_KnockBack();
            case "OnAfterDamage":
                return new CB_Buff_OnAfterDamage();
            case "OnEvent":
                return new CB_Buff_OnEvent();
            case "Paralysis":
                return new CB_Buff_Paralysis();
            case "UnitInactive":
                return new CB_Buff_UnitInactive();
            case "PlayerEndTurn":
                return new CB_Buff_PlayerEndTurn();
            case "Protect":
                return new CB_Buff_Protect();
            case "Random":
                return new CB_Buff_Random();
            case "RemoveBuff":
                return new CB_Buff_RemoveBuff();
            case "Rotate":
                return new CB_Buff_Rotate();
            case "SetHp":
                return new CB_Buff_SetHp();
            case "ShowActionNotification":
                return new CB_Buff_ShowActionNotification();
            case "ShowArea":
                return new CB_Buff_ShowArea();
            case "StatChange":
                return new CB_Buff_StatChange();
            case "StatCondition":
                return new CB_Buff_StatCondition();
            case "StatSet":
                return new CB_Buff_StatSet();
            case "Summon":
                return new CB_Buff_Summon();
            case "TargetDistanceCondition":
                return new CB_Buff_TargetDistanceCondition();
            case "TeamCondition":
                return new CB_Buff_TeamCondition();
            case "TeleportOnDamage":
                return new CB_Buff_TeleportOnDamage();
            case "TimeChange":
                return new CB_Buff_TimeChange();
            case "Timer":
                return new CB_Buff_Timer();
            case "Toxin":
                return new CB_Buff_Toxin();
            case "UnitDeadEffect":
                return new CB_Buff_UnitDeadEffect();
            case "UnitSpawnEffect":
                return new CB_Buff_UnitSpawnEffect();
            case "Voice":
                return new CB_Buff_Voice();
        }
        // Unknown names give null, so callers must check before calling Setup.
        return null;
    }

    //------------------------------------------ SYSTEM ------------------------------------------//

    protected virtual void OnSetup () { }

    /// <summary>
    /// Attach, detach and unit-death hooks are synchronous and run even after the buff is detached,
    /// because their wrappers do not test the dead flag.
    /// </summary>
    protected virtual void OnAttach () {
    }
    protected virtual void OnDetach () {
    }

    protected virtual void OnBeforeUnitDead () {
    }
    protected virtual void OnAfterUnitDead () {
    }

    //--------------------------------------------------------------------------------------------//

    protected virtual IEnumerator OnSelfTurnStart () {
        // Default coroutine hooks end at once, yielding nothing, so a wrapper's loop over them
        // finishes immediately.
        yield break;
    }
    protected virtual IEnumerator OnSelfTurnEnd () {
        yield break;
    }

    protected virtual IEnumerator OnTurnStart () {
        yield break;
    }
    protected virtual IEnumerator OnTurnEnd () {
        yield break;
    }

    protected virtual IEnumerator OnTick () {
        yield break;
    }
    protected virtual IEnumerator OnCustomEvent (string eventname, CSON param) {
        yield break;
    }

    //--------------------------------------------------------------------------------------------//

    protected virtual void OnGetStatus (CSON.Element output) {
    }

    //--------------------------------------------------------------------------------------------//

    protected virtual IEnumerator OnBeforeSelfAction (CB_ActionNode actionNode) {
        yield break;
    }

    protected virtual IEnumerator OnAfterSelfAction (CB_ActionNode actionNode) {
        yield break;
    }

    protected virtual IEnumerator OnBeforeAnyUnitAction (CB_UnitObject unit, CB_ActionNode actionNode) {
        yield break;
    }
    protected virtual IEnumerator OnAfterAnyUnitAction (CB_UnitObject unit, CB_ActionNode actionNode) {
        yield break;
    }

    /// <summary>
    /// Damage hooks are synchronous and run inside their wrapper's save and restore of BuffPhase.
    /// </summary>
    protected virtual void OnBeforeDamage (CB_UnitObject target, CB_DamageInfo damageSource) { }

    protected virtual void OnBeforeBeingDamage (CB_UnitObject damager, CB_DamageInfo damageSource) { }
    protected virtual void OnAfterBeingDamage (CB_UnitObject damager, CB_DamageInfo damageSource) { }

    protected virtual void OnAfterDamage (CB_UnitObject target, CB_DamageInfo damageSource) { }

    /* --------------------------------------------- */

    public IEnumerator SelfTurnStart () {
        // Sets the phase before the dead test, so BuffPhase changes even for a detached buff; the
        // hook's enumerator, passed through CB_Coroutine.StartSeamlessCoroutine, is then drained
        // step by step and each Current is yielded to the caller.
        BuffPhase = EBuffPhase.SELF_TURN_START;
        if (!dead) {
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(OnSelfTurnStart());
            while (c.MoveNext()) {
                yield return c.Current;
            }
        }
    }

    public IEnumerator SelfTurnEnd () {
        BuffPhase = EBuffPhase.SELF_TURN_END;
        if (!dead) {
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(OnSelfTurnEnd());
            while (c.MoveNext()) {
                yield return c.Current;
            }
        }
    }

    public IEnumerator TurnStart () {
        BuffPhase = EBuffPhase.TURN_START;
        if (!dead) {
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(OnTurnStart());
            while (c.MoveNext()) {
                yield return c.Current;
            }
        }
    }

    public IEnumerator TurnEnd () {
        BuffPhase = EBuffPhase.TURN_END;
        if (!dead) {
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(OnTurnEnd());
            while (c.MoveNext()) {
                yield return c.Current;
            }
        }
    }

    public IEnumerator Tick () {
        BuffPhase = EBuffPhase.TICK;
        if (!dead) {
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(OnTick());
            while (c.MoveNext()) {
                yield return c.Current;
            }
        }
    }


    /// <summary>
    /// Same pattern as the turn wrappers, forwarding the event name and parameter object unchanged
    /// to OnCustomEvent.
    /// </summary>
    public IEnumerator BaseOnCustomEvent (string eventname, CSON param) {
        BuffPhase = EBuffPhase.CUSTOM_EVENT;
        if (!dead) {
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(OnCustomEvent(eventname, param));
            while (c.MoveNext()) {
                yield return c.Current;
            }
        }
    }

    /* --------------------------------------------- */

    public void GetStatus (CSON.Element output) {
        // Saving and restoring the phase lets a status query made in the middle of another hook,
        // such as during TurnStart, leave BuffPhase at TURN_START afterwards.
        EBuffPhase bef = BuffPhase;
        BuffPhase = EBuffPhase.GET_STATUS;
        if (!dead) {
            OnGetStatus(output);
        }
        BuffPhase = bef;
    }

    /* --------------------------------------------- */

    public void BeforeDamage (CB_UnitObject target, CB_DamageInfo damageSource) {
        // Each damage wrapper follows the same save, set, call, restore order; the hook is skipped
        // but the phase still flips briefly when the buff is dead.
        EBuffPhase bef = BuffPhase;
        BuffPhase = EBuffPhase.BEFORE_DAMAGE;
        if (!dead) {
            OnBeforeDamage(target, damageSource);
        }
        BuffPhase = bef;
    }

    public void BeforeBeingDamage (CB_UnitObject damager, CB_DamageInfo damageSource) {
        EBuffPhase bef = BuffPhase;
        BuffPhase = EBuffPhase.BEFORE_BEING_DAMAGE;
        if (!dead) {
            OnBeforeBeingDamage(damager, damageSource);
        }
        BuffPhase = bef;
    }

    public void AfterBeingDamage (CB_UnitObject damager, CB_DamageInfo damageSource) {
        EBuffPhase bef = BuffPhase;
        BuffPhase = EBuffPhase.AFTER_BEING_DAMAGE;
        if (!dead) {
            OnAfterBeingDamage(damager, damageSource);
        }
        BuffPhase = bef;
    }

    public void AfterDamage (CB_UnitObject target, CB_DamageInfo damageSource) {
        EBuffPhase bef = BuffPhase;
        BuffPhase = EBuffPhase.AFTER_DAMAGE;
        if (!dead) {
            OnAfterDamage(target, damageSource);
        }
        BuffPhase = bef;
    }

    //--------------------------------------------------------------------------------------------//

    public class CIcon {
        /// <summary>
        /// Display data for the buff's icon: sprite, text, whether its duration counts turns, ticks
        /// or times, and whether it shows as buff or debuff.
        /// </summary>
        public enum EDurationType {
            Turn,
            Tick,
            Times
        }
        public enum EIconType {
            Buff,
            Debuff
        }
        public Sprite Icon;
        public string text;
        public EDurationType DurationType;
        public EIconType IconType;
    }

    /// <summary>
    /// The base returns null; a subclass overrides it to supply a CIcon.
    /// </summary>
    public virtual CIcon GetIcon () {
        return null;
    }

    public CB_UnitObject unitObject {
        get {
            return _unitObject;
        }
    }

    public CB_BuffData buffData {
        get {
            return _buffData;
        }
    }

    //--------------------------------------------------------------------------------------------//

    public void Detach () {
        // A detached buff returns at once; otherwise removal is handed to the owning unit with
        // this buff's data, so Setup must have run first or unitObject is null.
        if (dead) {
            return;
        }
        unitObject.DetachBuff(buffData);
    }

    //--------------------------------------------------------------------------------------------//

    public CB_Buff Setup (CB_UnitObject unitObj, CB_BuffData buffD) {
        // A detached buff keeps its old unit and data and skips OnSetup; otherwise the fields are
        // set before OnSetup so overrides can read them. Returning this allows
        // Create(name).Setup(unit, data) in one expression.
        if (dead) {
            return this;
        }
        _unitObject = unitObj;
        _buffData = buffD;
        OnSetup();
        return this;
    }

    /// <summary>
    /// Unlike Setup, attaching is not blocked by the dead flag.
    /// </summary>
    public void BaseOnAttach () {
        EBuffPhase bef = BuffPhase;
        BuffPhase = EBuffPhase.ATTACH;
        OnAttach();
        BuffPhase = bef;
    }

    public void BaseOnDetach () {
        EBuffPhase bef = BuffPhase;
        BuffPhase = EBuffPhase.DETACH;
        // OnDetach runs before dead is set, so it still sees a live buff; from then on the gated
        // wrappers skip their hooks.
        OnDetach();
        dead = true;
        BuffPhase = bef;
    }

    public void BaseOnBeforeUnitDead () {
        EBuffPhase bef = BuffPhase;
        BuffPhase = EBuffPhase.BEFORE_UNIT_DEAD;
        OnBeforeUnitDead();
        BuffPhase = bef;
    }

    public void BaseOnAfterUnitDead () {
        EBuffPhase bef = BuffPhase;
        BuffPhase = EBuffPhase.AFTER_UNIT_DEAD;
        OnAfterUnitDead();
        BuffPhase = bef;
    }

    /// <summary>
    /// Here the dead test comes first, so a detached buff leaves BuffPhase untouched; the saved
    /// phase is restored only after the caller has enumerated this coroutine to its end.
    /// </summary>
    public IEnumerator BaseOnBeforeSelfAction (CB_ActionNode actionNode) {
        if (!dead) {
            EBuffPhase bef = BuffPhase;
            BuffPhase = EBuffPhase.BEFORE_SELF_ACTION;
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(OnBeforeSelfAction(actionNode));
            while (c.MoveNext()) {
                yield return c.Current;
            }
            // If the caller stops enumerating early, this line is never reached and BuffPhase
            // keeps BEFORE_SELF_ACTION.
            BuffPhase = bef;
        }
    }

    public IEnumerator BaseOnAfterSelfAction (CB_ActionNode actionNode) {
        if (!dead) {
            EBuffPhase bef = BuffPhase;
            BuffPhase = EBuffPhase.AFTER_SELF_ACTION;
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(OnAfterSelfAction(actionNode));
            while (c.MoveNext()) {
                yield return c.Current;
            }
            BuffPhase = bef;
        }
    }

    /// <summary>
    /// Passes the given unit and action node to the hook under the same dead test and phase restore
    /// as the self-action wrappers.
    /// </summary>
    public IEnumerator BaseOnBeforeAnyUnitAction (CB_UnitObject unit, CB_ActionNode actionNode) {
        if (!dead) {
            EBuffPhase bef = BuffPhase;
            BuffPhase = EBuffPhase.BEFORE_ANY_UNIT_ACTION;
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(OnBeforeAnyUnitAction(unit, actionNode));
            while (c.MoveNext()) {
                yield return c.Current;
            }
            BuffPhase = bef;
        }
    }
    public IEnumerator BaseOnAfterAnyUnitAction (CB_UnitObject unit, CB_ActionNode actionNode) {
        if (!dead) {
            EBuffPhase bef = BuffPhase;
            BuffPhase = EBuffPhase.AFTER_ANY_UNIT_ACTION;
            IEnumerator c = CB_Coroutine.StartSeamlessCoroutine(OnAfterAnyUnitAction(unit, actionNode));
            while (c.MoveNext()) {
                yield return c.Current;
            }
            BuffPhase = bef;
        }
    }

    //--------------------------------------------------------------------------------------------//

    public static List<CB_BuffData> GetBuffOnUnit (CB_UnitObject unitObj, string BuffClassName) {
        // Linear scan of the unit's buff data list, keeping matches in list order; an empty list
        // is returned when none match, and several instances of one class are all kept.
        List<CB_BuffData> res = new List<CB_BuffData>();
        for (int i = 0; i < unitObj.m_buff.Count; i++) {
            if (unitObj.m_buff[i].m_buffClassName == BuffClassName) {
                res.Add(unitObj.m_buff[i]);
            }
        }
        return res;
    }

    public static List<CB_BuffData> GetBuffOnUnitByBuffId (CB_UnitObject unitObj, string BuffId) {
        List<CB_BuffData> res = new List<CB_BuffData>();
        for (int i = 0; i < unitObj.m_buff.Count; i++) {
            // Matches on the "Id" entry of each buff's parameters, read with string.Empty as the
            // fallback argument, rather than on the class name.
            if (unitObj.m_buff[i].m_param.GetString("Id", string.Empty) == BuffId) {
                res.Add(unitObj.m_buff[i]);
            }
        }
        return res;
    }

    /// <summary>
    /// Counts what GetBuffOnUnit would return without building the list; for example two matching
    /// entries among five buffs give 2.
    /// </summary>
    public static int GetBuffCount (CB_UnitObject unitObj, string BuffClassName) {
        int res = 0;
        for (int i = 0; i < unitObj.m_buff.Count; i++) {
            if (unitObj.m_buff[i].m_buffClassName == BuffClassName) {
                res++;
            }
        }
        return res;
    }

    /// <summary>
    /// Counts what GetBuffOnUnitByBuffId would return, using the same "Id" lookup.
    /// </summary>
    public static int GetBuffIdCount (CB_UnitObject unitObj, string BuffId) {
        int res = 0;
        for (int i = 0; i < unitObj.m_buff.Count; i++) {
            if (unitObj.m_buff[i].m_param.GetString("Id", string.Empty) == BuffId) {
                res++;
            }
        }
        return res;
    }

}
