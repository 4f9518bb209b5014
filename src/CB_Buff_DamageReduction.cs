/*
 * Reads a percentage on attach and, before the unit takes untyped, physical or magical damage,
 * rewrites that damage in place; after such damage it reports itself triggered. A HUD refresh with
 * a snapshot of the unit is queued on attach.
 */
using UnityEngine;


/// <summary>
/// Scales incoming untyped, physical and magical damage by a percentage; other damage types pass
/// through untouched.
/// </summary>
public class CB_Buff_DamageReduction : CB_Buff_General
{
    public const string BuffClassName = "DamageReduction";

    BuffInfo buffInfo;
    public override string GetBuffClassName()
    {
        return BuffClassName;
    }

    protected override void OnAttach()
    {
        base.OnAttach();

        buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);

        CB_Coroutine_Utility.Next(WaitUpdateHud(unitObject.Clone()));
    }

    protected override void OnBeforeBeingDamage(CB_UnitObject target, CB_DamageInfo damageInfo)
    {
        base.OnBeforeBeingDamage(target, damageInfo);

        if (damageInfo.damage.damageType == EB_DamageType.NONE ||
            damageInfo.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE ||
            damageInfo.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
        {
            // The percent is the share kept: 50 damage at 30 gives (int)(50*30/100) = 15. The cast
            // truncates, so 7 at 50 gives 3, and the default 100 leaves damage unchanged.
            damageInfo.damage.damage = (int)(((float)damageInfo.damage.damage) * ((float)buffInfo.reductionPercent) / 100.0f);
        }
    }

    protected override void OnAfterBeingDamage(CB_UnitObject target, CB_DamageInfo damageInfo)
    {
        base.OnAfterBeingDamage(target, damageInfo);

        if (damageInfo.damage.damageType == EB_DamageType.NONE ||
            damageInfo.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE ||
            damageInfo.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
        {
            Triggered();
        }
    }

    public class BuffInfo
    {
        [CSONSerialization("ReductionPercent")]
        public int reductionPercent = 100;
    }
}
