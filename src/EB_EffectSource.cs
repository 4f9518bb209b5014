/*
 * Where an effect comes from: either a card or a buff.
 */
#region EB_EffectSource
public enum EB_EffectSource
{
    CARD,
    BUFF
}
#endregion
