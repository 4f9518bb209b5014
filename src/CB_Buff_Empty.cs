/*
 * Detaches at the end of the unit's own turn. On attach it detaches every other Empty buff on the
 * unit whose Id parameter matches its own, a missing Id counting as the empty string, so one buff
 * per Id remains.
 */
using System.Collections;
using System.Collections.Generic;

public class CB_Buff_Empty : CB_Buff_General
{
    public const string BuffClassName = "Empty";

    public override string GetBuffClassName()
    {
        return BuffClassName;
    }

    protected override void OnAttach()
    {
        var id = buffData.m_param.GetString("Id", string.Empty);
        var buffs = CB_Buff.GetBuffOnUnit(unitObject, GetBuffClassName());
        for (int i = 0; i < buffs.Count; i++)
        {
            // The instance id comparison keeps the new buff from detaching itself.
            if (buffs[i].m_buff.buffData.m_buffInstanceID != buffData.m_buffInstanceID && buffs[i].m_buff.buffData.m_param.GetString("Id", string.Empty) == id)
            {
                buffs[i].m_buff.Detach();
            }
        }

        base.OnAttach();
    }

    protected override IEnumerator OnSelfTurnEnd()
    {
        Detach();
        yield return CB_Coroutine.StartNewCoroutine(base.OnSelfTurnEnd());
    }
}
