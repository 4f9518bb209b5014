/*
 * Mutable per-team state with no behavior: team data, two counters, int lists for units, hand and
 * deck cards, and deck cards grouped by string key.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class CB_TeamStatus
{
    public CB_TeamData teamData;
    public int m_teamDiversity;
    public int m_cardGauge;
    public List<int> m_units = new List<int>();
    public List<int> m_cardInHand = new List<int>();
    public List<int> m_cardInDeck = new List<int>();
    public Dictionary<string, List<int>> m_cardInDeckByClass = new Dictionary<string, List<int>>();
}
