using System;

public struct CB_UnitDelay : IEquatable<CB_UnitDelay>, IComparable<CB_UnitDelay>
{
    const int TAIL = 10000;

    public int m_delay;
    public int m_offset;

    public void SetToDelayTail(int delay)
    {
        m_delay = delay;
        // This normalizes the offset into 0..9999, including offsets left negative by a head move.
        // Tail puts the offset in 10000..19999, sorting after the default offsets within the same
        // delay.
        m_offset = ((m_offset % TAIL) + TAIL) % TAIL;
        m_offset += TAIL;
    }

    public void SetToDelayHead(int delay)
    {
        m_delay = delay;
        m_offset = (m_offset + TAIL) % TAIL;
        // Head gives an offset of -20000..-10001, so within one delay it sorts before both default
        // and tail entries.
        m_offset -= TAIL * 2;
    }

    public bool Equals(CB_UnitDelay el)
    {
        return m_delay == el.m_delay && el.m_offset == m_offset;
    }

    /// <summary>
    /// Units are ordered by delay first, and the offset only breaks ties.
    /// </summary>
    public int CompareTo(CB_UnitDelay el)
    {
        if (m_delay != el.m_delay)
        {
            return m_delay.CompareTo(el.m_delay);
        }
        return m_offset.CompareTo(el.m_offset);
    }
}
