/*
 * Wraps an action data entry with an id from CGlobalID.Get() plus owner team fields. The two Build
 * overloads differ only in whether the data is passed in or looked up by string through
 * CDatabase.getActionData. Clone copies every field, so the clone keeps the original's id and is
 * assigned the same m_actionData.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;


[Serializable]
public class CB_ActionContainer
{
    public int m_id;//IActionを持つやつが im dat 生成時に生成してよいぜ　こいつは一意になっている
    public EB_Team m_ownerTeam; //所属するunitなどなどから引けばいいんだけど 一応持たせておく。 
    /// <summary>
    /// Stays at the default -1 after either Build, since neither overload sets it or m_ownerTeam.
    /// </summary>
    public int m_ownerTeamUnitIndex = -1;//チーム内のユニットインデックス //所属するunitなどなどから引けばいいんだけど 一応持たせておく。

    public CB_ActionData m_actionData;

    static public CB_ActionContainer Build(CB_ActionData actionData)
    {
        var data = actionData;

        CB_ActionContainer c = new CB_ActionContainer()
        {
            m_id = CGlobalID.Get(),
            m_actionData = data,
        };

        return c;
    }

    static public CB_ActionContainer Build(string ActionDataId)
    {
        var data = CDatabase.getActionData(ActionDataId);

        CB_ActionContainer c = new CB_ActionContainer()
        {
            m_id = CGlobalID.Get(),
            m_actionData = data,
        };

        return c;
    }

    public CB_ActionContainer Clone()
    {
        CB_ActionContainer c = new CB_ActionContainer()
        {
            m_id = m_id,
            m_ownerTeam = m_ownerTeam,
            m_ownerTeamUnitIndex = m_ownerTeamUnitIndex,
            m_actionData = m_actionData,
        };
        return c;
    }
}
