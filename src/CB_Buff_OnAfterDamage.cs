//Caster 伤害来源


public class CB_Buff_OnAfterDamage : CB_Buff_General
{
    /// <summary>
    /// Passes its buffs on to any target it damages with an action, but only with untyped,
    /// physical or magical damage.
    /// </summary>
    public const string BuffClassName = "OnAfterDamage";

    public override string GetBuffClassName()
    {
        return BuffClassName;
    }

    protected override void OnAfterDamage(CB_UnitObject target, CB_DamageInfo damageInfo)
    {
        base.OnAfterDamage(target, damageInfo);

        // Damage coming from buffs is ignored, so damage over time never spreads these buffs.
        if(damageInfo.source == EB_EffectSource.CARD)
        {
            if (damageInfo.damage.damageType == EB_DamageType.NONE ||
            damageInfo.damage.damageType == EB_DamageType.PHYISCAL_DAMAGE ||
            damageInfo.damage.damageType == EB_DamageType.MAGICAL_DAMAGE)
            {
                AttachBuffToTargets(target);
            }
        }
    }

    public override CB_Buff.CIcon GetIcon()
    {
        return null;
    }
}
