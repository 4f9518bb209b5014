/*
 * Shows, for each class in the player's team, how many deck cards belong to it. SetTeam keeps only
 * the class widgets whose Class matches the first class of some Player1 unit, destroying the rest,
 * and centers them; UpdateDeckNumber then counts deck cards by the first class of each card's
 * action.
 */
using System.Collections.Generic;
using UnityEngine;

public class CBUI_DeckCount : MonoBehaviour {
    public List<CBUI_DeckCount_Class> ClassCount;
    public void SetTeam()
    {
        var team = CB_Manager.Instance.TrueWorldData.m_teamStatus[EB_Team.Player1];

        var units = team.m_units;
        List<string> classInTeam = new List<string>();

        for (int i = 0; i < units.Count; i++)
        {
            CB_UnitObject unitObj = CB_Manager.Instance.WorldData.GetUnitObject(units[i]);
            if (!classInTeam.Contains(unitObj.unitData.m_class[0]))
            {
                classInTeam.Add(unitObj.unitData.m_class[0]);
            }
        }

        for (int i = 0; i < ClassCount.Count; i++)
        {
            if (!classInTeam.Contains(ClassCount[i].Class))
            {
                Destroy(ClassCount[i].gameObject);
                ClassCount.RemoveAt(i);
                // Stepping back after RemoveAt keeps the next widget, now at this index, from
                // being skipped.
                i--;
            }
        }
        for (int i = 0; i < ClassCount.Count; i++)
        {
            // Widgets sit 50 apart centered on zero; the integer division is exact because 50 × (n
            // − 1) is even, so three widgets land at -50, 0 and 50.
            ClassCount[i].transform.localPosition = new Vector3(i * 50 - 50 * (ClassCount.Count - 1) / 2, 0, 0);

            ClassCount[i].CardCount.text = string.Empty;
        }
    }

    public void UpdateDeckNumber()
    {
        var team = CB_Manager.Instance.TrueWorldData.m_teamStatus[EB_Team.Player1];

        var cards = team.m_cardInDeck;

        for (int i = 0; i < ClassCount.Count; i++)
        {
            int count = 0;

            for (int j = 0; j < cards.Count; j++)
            {
                if (CB_Manager.Instance.m_actionContainers[cards[j]].m_actionData.m_desc.m_unitClass[0] == ClassCount[i].Class)
                {
                    count++;
                }
            }

            ClassCount[i].CardCount.text = count.ToString();
        }
    }
}
