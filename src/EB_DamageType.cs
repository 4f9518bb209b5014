/*
 * Damage categories: real, physical, magical, healing, or none.
 */
#region ESB_DamageType
public enum EB_DamageType
{
    REAL_DAMAGE,
    PHYISCAL_DAMAGE,
    MAGICAL_DAMAGE,
    HEAL,
    NONE
}
#endregion
