/*
 * Sets the unit's MoveDistance status to zero while attached. A new Freeze that finds another
 * instance with the same buff id and duration type adds its Duration to that one and detaches.
 */
using CMath;

public class CB_Buff_Freeze : CB_Buff_General
{
    public const string BuffClassName = "Freeze";

    public override string GetBuffClassName()
    {
        return BuffClassName;
    }

    protected override void OnAttach()
    {
        base.OnAttach();

        var buffs = CB_Buff.GetBuffOnUnitByBuffId(unitObject, GeneralBuffInfo.Id);
        for (int i = 0; i < buffs.Count; i++)
        {
            // The loop keeps going after Detach, so every matching other instance gets the added
            // Duration.
            if (buffs[i].m_buffInstanceID != buffData.m_buffInstanceID)
            {
                var gb = ((CB_Buff_Freeze)buffs[i].m_buff).GeneralBuffInfo;
                if (gb.DurationType == GeneralBuffInfo.DurationType)
                {
                    gb.Duration += GeneralBuffInfo.Duration;
                    Detach();
                }
            }
        }
    }

    protected override void OnGetStatus(CSON.Element output)
    {
        if (output.Key == "MoveDistance")
        {
            output.GridUnit = CGridUnit.zero;
        }
    }
}
