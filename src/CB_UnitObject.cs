/*
 * Holds a battle unit's runtime state and passes most changes to it through its attached buffs.
 * The constructor copies base values from CB_UnitData and merges per-instance parameters into
 * m_status. GetStatus computes a stat and then hands the result to every buff before returning it.
 * Damage is split into before, apply and after phases so that attacker and target buffs can alter
 * the shared CB_DamageInfo. A unit that ends in the "Dead" health state goes through Dead, which
 * notifies CB_Manager and strips all buffs. The turn and action coroutines forward each buff's
 * matching hook in attach order, and most of them skip dead units.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using IxriTro.Discription.Standard;

[System.Serializable]
public class CB_UnitObject : CB_Object
{
    /// <summary>
    /// Turn delay state; the constructor pushes it back by the unit data's base delay.
    /// </summary>
    public CB_UnitDelay m_delay = new CB_UnitDelay();
    public CB_UnitData unitData;
    public EB_Team m_team;
    public int m_teamIndex;
    /// <summary>
    /// Current hit points. They start at the data's maximum, and the Damage phase clamps them to
    /// 0..HpMax as read through GetStatus, so a buff that raises HpMax also raises the cap.
    /// </summary>
    public int m_hp;
    /// <summary>
    /// Per-instance status values: a clone of the unit data's param, or an empty CSON when there is
    /// none, with the constructor's param merged on top. GetStatus reads Health and Active
    /// overrides from it and falls back to it for unlisted keys.
    /// </summary>
    public CSON m_status;
    /// <summary>
    /// Attached buffs in attach order. Every hook loop iterates a ToArray snapshot, so buffs that
    /// attach or detach during a callback cannot shift or skip entries of the current pass.
    /// </summary>
    public List<CB_BuffData> m_buff = new List<CB_BuffData>();
    public List<CB_Skill> m_skill = new List<CB_Skill>();

    /// <summary>
    /// Builds the unit from its data with hp full. Each entry of an optional "Skill" array in the
    /// status is deserialized and re-added through AddSkill; entries that do not deserialize to a
    /// CB_Skill are skipped.
    /// </summary>
    public CB_UnitObject(CB_UnitData ud, CSON param = null) {
        unitData = ud;
        m_block = ud.m_block;
        m_radius = ud.m_radius;
        m_hp = ud.m_hpMax;
        if (ud.m_param != null)
            m_status = ud.m_param.Clone();
        else
            m_status = new CSON();

        if (param != null)
            m_status.RepaceElement(param);

        // The starting delay is the current delay plus the data's base delay, applied through
        // SetToDelayTail.
        m_delay.SetToDelayTail(m_delay.m_delay + unitData.m_baseDelay);

        collisionCircle = new CCollision2D_Circle(m_radius);

        if (m_status.ContainsKey("Skill")) {
            CSON skilldata = m_status.GetArray("Skill");
            for (int i = 0; i < skilldata.Count; i++) {
                CB_Skill skill = CSON.FromCSON<CB_Skill>(skilldata[i].Object);
                // AddSkill takes only the action id, cooldown and param, so a fresh CB_Skill is
                // built and set up rather than keeping the deserialized instance.
                if (skill != null)
                    AddSkill(skill.Actionid, skill.FullCoolDown, skill.Param);
            }
        }
    }

    private CCollision2D_Circle collisionCircle;
    public CB_UnitView _unitView;

    /// <summary>
    /// Lazily resolves this unit's view from CB_Manager.m_unitView by m_id and caches it once
    /// found. It returns null until a view is registered for that id.
    /// </summary>
    public CB_UnitView unitView { 
        get {
            if (_unitView == null && CSingleton<CB_Manager>.Instance.m_unitView.ContainsKey(m_id))
                _unitView = CSingleton<CB_Manager>.Instance.m_unitView[m_id];
            return _unitView;
        }
    }

    public override CCollision2D m_Collision {
        get {
            return collisionCircle;
        }
    }

    /// <summary>
    /// Identity is m_id alone, so a Clone compares equal to its source and == treats the two as the
    /// same unit.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null)
            return false;
        CB_UnitObject o = obj as CB_UnitObject;
        if ((object)o == null)
            return false;
        return o.m_id == m_id;
    }

    /// <summary>
    /// Null checks use ReferenceEquals because a plain == here would recurse into this operator.
    /// Two nulls are equal; exactly one null is not.
    /// </summary>
    public static bool operator ==(CB_UnitObject a, CB_UnitObject b) {
        if (System.Object.ReferenceEquals(a, null) && System.Object.ReferenceEquals(b, null))
            return true;
        if (System.Object.ReferenceEquals(a, null))
            return false;
        if (System.Object.ReferenceEquals(b, null))
            return false;

        return a.Equals(b);
    }

    public static bool operator !=(CB_UnitObject a, CB_UnitObject b) {
        return !(a == b);
    }

    /// <summary>
    /// MemberwiseClone copies fields shallowly, so m_status and the buff and skill lists are
    /// replaced with new lists of cloned entries. Other reference fields, such as unitData,
    /// m_delay, the collision circle and the cached view, still point at the same objects as the
    /// original.
    /// </summary>
    public CB_UnitObject Clone() {
        CB_UnitObject o = (CB_UnitObject)MemberwiseClone();
        o.m_status = m_status.Clone();
        o.m_buff = new List<CB_BuffData>();
        for (int i=0;i< m_buff.Count;i++)
            o.m_buff.Add(m_buff[i].Clone());

        o.m_skill = new List<CB_Skill>();
        for (int i = 0; i < m_skill.Count; i++)
            o.m_skill.Add(m_skill[i].Clone());

        return o;
    }

    /// <summary>
    /// param is cloned, so it must not be null. Setup runs before the skill joins m_skill.
    /// </summary>
    public void AddSkill(string actionId, int coolDown, CSON param) {
        CB_Skill m_skill0 = new CB_Skill();
        m_skill0.Actionid = actionId;
        m_skill0.FullCoolDown = coolDown;
        m_skill0.Param = param.Clone();
        m_skill0.Setup();
        m_skill.Add(m_skill0);
    }

    /// <summary>
    /// Gives the buff a new global instance id and records the caster and a copy of pl (empty when
    /// pl is null). The buff is added to m_buff before Setup and BaseOnAttach run, so the attach
    /// hook already sees it on the unit. Returns the instance id.
    /// </summary>
    public int AttachBuff(CB_UnitObject casterUnitObject, CB_Buff buff, CSON pl) {
        int id = CGlobalID.Get();
        CB_BuffData bd = new CB_BuffData();
        bd.m_casterID = casterUnitObject.m_id;
        bd.m_buffClassName = buff.GetBuffClassName();
        bd.m_buffInstanceID = id;
        if (pl != null)
            bd.m_param = pl.Clone();
        else
            bd.m_param = new CSON();
        bd.m_buff = buff;

        m_buff.Add(bd);
        buff.Setup(this, bd);
        buff.BaseOnAttach();
        return id;
    }

    /// <summary>
    /// Same as the other overload, after creating the buff by class name through CB_Buff.Create.
    /// </summary>
    public int AttachBuff(CB_UnitObject casterUnitObject, string buffClassName, CSON pl) {
        CB_Buff buff = CB_Buff.Create(buffClassName);
        return AttachBuff(casterUnitObject, buff, pl);
    }

    /// <summary>
    /// Removes the buff first and then calls BaseOnDetach. A buff not on this unit is ignored, so a
    /// second detach of the same data does nothing.
    /// </summary>
    public void DetachBuff(CB_BuffData buffdata) {
        if (m_buff.Contains(buffdata)) {
            m_buff.Remove(buffdata);
            buffdata.m_buff.BaseOnDetach();
        }
    }

    /// <summary>
    /// Builds a base value for key, then lets every attached buff adjust the same element in attach
    /// order, so the caller gets the buffed stat. Fixed keys read unitData, m_hp or constants; any
    /// other key comes from m_status.
    /// </summary>
    public CSON.Element GetStatus(string key) {
        CSON.Element ret = new CSON.Element(key);
        switch (key) {
            case "Health":
                ret.String = "Healthy";
                // Health defaults to "Dead" at 0 hp or below and "Healthy" otherwise. A "Health"
                // string in m_status overrides either value, and buffs may change it after that.
                if (m_hp <= 0)
                    ret.String = "Dead";

                ret.String = m_status.GetString(key, ret.String);
                break;
            case "Active":
                ret.String = m_status.GetString(key, "Active");
                break;
            case "BaseDelay":
                ret.Int = unitData.m_baseDelay;
                break;
            case "Hp":
                ret.Int = m_hp;
                break;
            case "HpMax":
                ret.Int = unitData.m_hpMax;
                break;
            case "HpPercent":
                // Both parts go through GetStatus, so buff changes to Hp and HpMax are included
                // before this element is itself passed to the buffs.
                ret.Float = GetStatus("Hp").Float / GetStatus("HpMax").Float;
                break;
            case "Str":
                ret.Int = unitData.m_physicalAttackPower;
                break;
            case "Int":
                ret.Int = unitData.m_magicalAttackPower;
                break;
            case "Def":
                ret.Int = unitData.m_physicalDefence;
                break;
            case "Res":
                ret.Int = unitData.m_magicalDefence;
                break;
            case "MoveDistance":
                ret.GridUnit = unitData.m_moveDistance;
                break;

            case "Targetable":
                ret.Boolean = unitData.m_targetable;
                break;

            case "DiscardSP":
                // Derived from the team's diversity in TrueWorldData: 1 gives 4, 2 or 3 give 3,
                // and 4 gives 2. Any other value leaves the element without an Int set here.
                switch (CSingleton<CB_Manager>.Instance.TrueWorldData.m_teamStatus[m_team].m_teamDiversity) {
                    case 1:
                        ret.Int = 4;
                        break;
                    case 2:
                        ret.Int = 3;
                        break;
                    case 3:
                        ret.Int = 3;
                        break;
                    case 4:
                        ret.Int = 2;
                        break;
                }
                break;
            case "MaxSP":
                ret.Int = 12;
                break;
            default:
                // Unlisted keys return a Clone of the m_status element, which the buffs then
                // adjust.
                ret = m_status[key].Clone();
                break;
        }

        // Snapshot, so buffs attached or detached from inside a buff's GetStatus do not change
        // this pass.
        CB_BuffData[] cloneBuff = m_buff.ToArray();
        for (int i = 0; i < cloneBuff.Length; i++)
            cloneBuff[i].m_buff.GetStatus(ret);

        return ret;
    }

    /// <summary>
    /// Outgoing damage with this unit as attacker: the base stat plus Str and Int weighted by the
    /// effect's multiples, using buffed stats. For example, base 5, Str multiple 1.5 with Str 10,
    /// and Int multiple 0 gives 5 + 15 + 0 = 20. A fractional sum is truncated toward zero by the
    /// int cast.
    /// </summary>
    public CB_Damage GetDamage(CActionEffectInfo adi) {
        int damageAmount = (int)(
            adi.BaseStat +
            adi.GetMultiple("Str") * GetStatus("Str").Int +
            adi.GetMultiple("Int") * GetStatus("Int").Int
            );
        CB_Damage damage = new CB_Damage(m_id, damageAmount, adi.GetDamageType());
        return damage;
    }

    /// <summary>
    /// Three callbacks meant to run in order. Damage runs all three itself, but a caller can also
    /// invoke the phases separately.
    /// </summary>
    public class DamageOperation {
        public delegate CB_DamageInfo DDamageSource();

        public DDamageSource BeforeDamage;
        public Action Damage;
        public Action AfterDamage;
    }

    /// <summary>
    /// Returns null for a target that is already dead. Otherwise it builds closures over
    /// damagesource and the attacker, which is looked up once by damagerId in WorldData and may be
    /// null. BeforeDamage runs the attacker's buffs and then the target's; AfterDamage runs the
    /// target's and then the attacker's, so the hooks nest around the Damage step.
    /// </summary>
    public DamageOperation GetDamageOperation(CB_DamageInfo damagesource) {
        if (GetStatus("Health").String == "Dead")
            return null;

        DamageOperation ret = new DamageOperation();
        CB_UnitObject damager = CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(damagesource.damage.damagerId);
        ret.BeforeDamage = () => {
            if (damager != null) {
                CB_BuffData[] damagerBuffs = damager.m_buff.ToArray();
                for (int i = 0; i < damagerBuffs.Length; i++) {
                    damagerBuffs[i].m_buff.BeforeDamage(this, damagesource);
                }
            }

            CB_BuffData[] cloneBuff = m_buff.ToArray();
            for (int i = 0; i < cloneBuff.Length; i++) {
                cloneBuff[i].m_buff.BeforeBeingDamage(damager, damagesource);
            }
            return damagesource;
        };

        ret.Damage = () => {
            // Mitigation by type: real damage and heals are floored at 0, physical damage
            // subtracts Def and magical damage subtracts Res with a minimum of 1, except that a
            // zero base stays 0. For example, 10 against Def 4 deals 6, against Def 15 deals 1,
            // and 0 deals 0. The adjusted amount is written back into damagesource.
            switch (damagesource.damage.damageType) {
                case EB_DamageType.NONE:
                    break;
                case EB_DamageType.REAL_DAMAGE:
                    damagesource.damage.damage = Mathf.Max(0, damagesource.damage.damage);
                    m_hp -= damagesource.damage.damage;
                    break;
                case EB_DamageType.PHYISCAL_DAMAGE: {
                        int originDamage = damagesource.damage.damage;
                        damagesource.damage.damage -= GetStatus("Def").Int;
                        damagesource.damage.damage = Mathf.Max(1, damagesource.damage.damage);
                        if (originDamage == 0)
                            damagesource.damage.damage = 0;
                        m_hp -= damagesource.damage.damage;
                    }
                    break;
                case EB_DamageType.MAGICAL_DAMAGE: {
                        int originDamage = damagesource.damage.damage;
                        damagesource.damage.damage -= GetStatus("Res").Int;
                        damagesource.damage.damage = Mathf.Max(1, damagesource.damage.damage);
                        if (originDamage == 0)
                            damagesource.damage.damage = 0;
                        m_hp -= damagesource.damage.damage;
                    }
                    break;
                case EB_DamageType.HEAL:
                    damagesource.damage.damage = Mathf.Max(0, damagesource.damage.damage);
                    m_hp += damagesource.damage.damage;
                    break;
                default:
                    break;
            }
            // Clamps to 0..buffed HpMax, so healing past the cap is lost and hp never goes below
            // 0.
            m_hp = Mathf.Clamp(m_hp, 0, GetStatus("HpMax").Int);
        };

        ret.AfterDamage = () => {
            CB_BuffData[] cloneBuff = m_buff.ToArray();
            for (int i = 0; i < cloneBuff.Length; i++) {
                cloneBuff[i].m_buff.AfterBeingDamage(damager, damagesource);
            }

            if (damager != null) {
                CB_BuffData[] damagerBuffs = damager.m_buff.ToArray();
                for (int i = 0; i < damagerBuffs.Length; i++) {
                    damagerBuffs[i].m_buff.AfterDamage(this, damagesource);
                }
            }

            // Death is checked only after all after-hooks have run, so a hook that restores hp or
            // sets a Health override can keep the unit alive.
            if (GetStatus("Health").String == "Dead")
                Dead();
        };

        return ret;
    }

    /// <summary>
    /// Runs the three phases in order. The returned object is damagesource itself, so it carries
    /// the amounts adjusted by the Damage step. Returns null when the target is already dead.
    /// </summary>
    public CB_DamageInfo Damage(CB_DamageInfo damageSource) {
        DamageOperation ops = GetDamageOperation(damageSource);
        if (ops != null) {
            var ret = ops.BeforeDamage();
            ops.Damage();
            ops.AfterDamage();
            return ret;
        }
        return null;
    }



    /// <summary>
    /// Hp is set to 0 first so that the Health check in Dead sees "Dead", unless a buff overrides
    /// it.
    /// </summary>
    public void Kill() {
        m_hp = 0;
        Dead();
    }

    /// <summary>
    /// Before-death hooks run on every buff, then Health is checked again, so a buff can cancel the
    /// death. If the unit is still dead, CB_Manager.KillUnit runs, the after-death hooks fire, all
    /// buffs are detached (each through BaseOnDetach) and OnDead is called.
    /// </summary>
    void Dead() {
        CB_BuffData[] cloneBuff = m_buff.ToArray();
        for (int i = 0; i < cloneBuff.Length; i++) {
            cloneBuff[i].m_buff.BaseOnBeforeUnitDead();
        }

        if (GetStatus("Health").String == "Dead") {
            CSingleton<CB_Manager>.Instance.KillUnit(m_id);

            CB_BuffData[] cloneBuff2 = m_buff.ToArray();
            for (int i = 0; i < cloneBuff2.Length; i++) {
                cloneBuff2[i].m_buff.BaseOnAfterUnitDead();
            }

            CB_BuffData[] cloneBuff3 = m_buff.ToArray();
            for (int i = 0; i < cloneBuff3.Length; i++) {
                DetachBuff(cloneBuff3[i]);
            }

            OnDead();
        }
    }

    public void OnDead() {
        
    }

    /// <summary>
    /// Dead units skip the tick. Each buff's Tick runs in attach order with every yielded value
    /// forwarded to the caller, and afterwards every skill's CoolDown drops by one.
    /// </summary>
    public IEnumerator OnTick() {
        if (GetStatus("Health").String == "Dead")
            yield break;

        CB_BuffData[] ots = m_buff.ToArray();
        for (int i = 0; i < ots.Length; i++) {
            // The loop re-yields each value from asb, so the next buff starts only once this
            // buff's enumerator has finished.
            var asb = CB_Coroutine.StartSeamlessCoroutine(ots[i].m_buff.Tick());
            while (asb.MoveNext()) yield return asb.Current;
        }

        for (int i = 0; i < m_skill.Count; i++) {
            m_skill[i].CoolDown--;
        }
    }

    /// <summary>
    /// Same pattern as OnTick for the buffs' TurnStart hook, without touching cooldowns.
    /// </summary>
    public IEnumerator OnTurnStart() {
        if (GetStatus("Health").String == "Dead")
            yield break;

        CB_BuffData[] ots = m_buff.ToArray();
        for (int i = 0; i < ots.Length; i++) {
            var asb = CB_Coroutine.StartSeamlessCoroutine(ots[i].m_buff.TurnStart());
            while (asb.MoveNext()) yield return asb.Current;
        }
    }

    public IEnumerator OnSelfTurnStart() {
        if (GetStatus("Health").String == "Dead")
            yield break;

        CB_BuffData[] ots = m_buff.ToArray();
        for (int i = 0; i < ots.Length; i++) {
            var asb = CB_Coroutine.StartSeamlessCoroutine(ots[i].m_buff.SelfTurnStart());
            while (asb.MoveNext()) yield return asb.Current;
        }
    }

    public IEnumerator OnTurnEnd() {
        if (GetStatus("Health").String == "Dead")
            yield break;

        CB_BuffData[] ots = m_buff.ToArray();
        for (int i = 0; i < ots.Length; i++) {
            var asb = CB_Coroutine.StartSeamlessCoroutine(ots[i].m_buff.TurnEnd());
            while (asb.MoveNext()) yield return asb.Current;
        }
    }

    public IEnumerator OnSelfTurnEnd() {
        if (GetStatus("Health").String == "Dead")
            yield break;

        CB_BuffData[] ots = m_buff.ToArray();
        for (int i = 0; i < ots.Length; i++) {
            var asb = CB_Coroutine.StartSeamlessCoroutine(ots[i].m_buff.SelfTurnEnd());
            while (asb.MoveNext()) yield return asb.Current;
        }
    }

    /// <summary>
    /// The action hooks pass the action node on; the AnyUnit variants below also pass the acting
    /// unit, which can be a different unit from this one.
    /// </summary>
    public IEnumerator OnBeforeSelfAction(CB_ActionNode actionode) {
        if (GetStatus("Health").String == "Dead")
            yield break;

        CB_BuffData[] ots = m_buff.ToArray();
        for (int i = 0; i < ots.Length; i++) {
            var asb = CB_Coroutine.StartSeamlessCoroutine(ots[i].m_buff.BaseOnBeforeSelfAction(actionode));
            while (asb.MoveNext()) yield return asb.Current;
        }
    }

    public IEnumerator OnAfterSelfAction(CB_ActionNode actionode) {
        if (GetStatus("Health").String == "Dead")
            yield break;

        CB_BuffData[] ots = m_buff.ToArray();
        for (int i = 0; i < ots.Length; i++) {
            var asb = CB_Coroutine.StartSeamlessCoroutine(ots[i].m_buff.BaseOnAfterSelfAction(actionode));
            while (asb.MoveNext()) yield return asb.Current;
        }
    }

    public IEnumerator OnBeforeAnyUnitAction(CB_UnitObject unit, CB_ActionNode actionode) {
        if (GetStatus("Health").String == "Dead")
            yield break;

        CB_BuffData[] ots = m_buff.ToArray();
        for (int i = 0; i < ots.Length; i++) {
            var asb = CB_Coroutine.StartSeamlessCoroutine(
                ots[i].m_buff.BaseOnBeforeAnyUnitAction(unit, actionode)
                );
            while (asb.MoveNext()) yield return asb.Current;
        }
    }

    public IEnumerator OnAfterAnyUnitAction(CB_UnitObject unit, CB_ActionNode actionode) {
        if (GetStatus("Health").String == "Dead")
            yield break;

        CB_BuffData[] ots = m_buff.ToArray();
        for (int i = 0; i < ots.Length; i++) {
            var asb = CB_Coroutine.StartSeamlessCoroutine(
                ots[i].m_buff.BaseOnAfterAnyUnitAction(unit, actionode)
                );
            while (asb.MoveNext()) yield return asb.Current;
        }
    }

    /// <summary>
    /// Unlike the other hooks, custom events reach the buffs even when the unit is dead.
    /// </summary>
    public IEnumerator OnCustomEvent(string eventname, CSON param) {
        CB_BuffData[] ots = m_buff.ToArray();
        for (int i = 0; i < ots.Length; i++) {
            var asb = CB_Coroutine.StartSeamlessCoroutine(ots[i].m_buff.BaseOnCustomEvent(eventname, param));
            while (asb.MoveNext()) yield return asb.Current;
        }
    }
}
