/*
 * Team setup edited in the Unity inspector: a team name plus units, each with an id, a level and
 * card ids, attached to a GameObject through CB_TeamDataBehaviour.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CB_TeamUnitData
{
    public string m_unitId;
    [Range(1, 100)]
    public int m_level = 1;
    [SerializeField]
    public List<string> m_card = new List<string>(10);//for equip slot.

}

[System.Serializable]
public class CB_TeamData
{
    [SerializeField]
    public EB_Team m_teamName;

    [SerializeField]
    public List<CB_TeamUnitData> m_unit = new List<CB_TeamUnitData>();
}

public class CB_TeamDataBehaviour : MonoBehaviour
{
    [SerializeField]
    public CB_TeamData teamData;
}
