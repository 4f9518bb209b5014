/*
 * Plain serializable records for damage: CB_Damage holds the id of whoever dealt it, the amount
 * and its type, and CB_DamageInfo pairs that damage with the action node and effect source it came
 * from.
 */
using UnityEngine;

[System.Serializable]
public class CB_DamageInfo
{
    public CB_Damage damage;
    public CB_ActionNode actionNode;
    public EB_EffectSource source;

    public CB_DamageInfo(CB_Damage damage, CB_ActionNode actionNode, EB_EffectSource damageSource)
    {
        this.damage = damage;
        this.actionNode = actionNode;
        this.source = damageSource;
    }
}

[System.Serializable]
public class CB_Damage
{
    public int damagerId;
    public int damage;
    public EB_DamageType damageType;

    public CB_Damage(int damagerId, int damage, EB_DamageType damageType)
    {
        this.damagerId = damagerId;
        this.damage = damage;
        this.damageType = damageType;
    }
}
