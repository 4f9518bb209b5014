/*
 * Holds one planned unit action: its container, start and end cells, direction, target cell,
 * parameters and target unit ids; Clone copies it for separate editing.
 */
using System.Collections.Generic;
using CMath;
[System.Serializable]
public class CB_ActionNode {

    public CGridVector m_posUnitStart;
    public CGridVector m_posUnitEnd;
    public CGridVector m_direction;
    public CGridVector m_actionPosition;
    public CB_ActionContainer actionContainer;
    public CSON m_param = new CSON();
    public List<int> m_TargetUnitIds = new List<int>();

    /// <summary>
    /// Both Build overloads differ only in how the container is built; start, end and action
    /// position all begin at the unit's current m_position, while m_direction keeps its default.
    /// </summary>
    public static CB_ActionNode Build (string actionid, CB_UnitObject unit) {
        CB_ActionNode res = new CB_ActionNode();
        res.actionContainer = CB_ActionContainer.Build(actionid);
        res.m_posUnitStart = unit.m_position;
        res.m_posUnitEnd = res.m_posUnitStart;
        res.m_actionPosition = res.m_posUnitStart;
        return res;
    }

    public static CB_ActionNode Build (CB_ActionData actionData, CB_UnitObject unit) {
        CB_ActionNode res = new CB_ActionNode();
        res.actionContainer = CB_ActionContainer.Build(actionData);
        res.m_posUnitStart = unit.m_position;
        res.m_posUnitEnd = res.m_posUnitStart;
        res.m_actionPosition = res.m_posUnitStart;
        return res;
    }

    public CB_ActionNode Clone () {
        // MemberwiseClone copies every field shallowly, so m_param and the target list are then
        // replaced with copies, and edits to the clone's targets leave the source list alone;
        // actionContainer stays shared with the source node.
        CB_ActionNode node = this.MemberwiseClone() as CB_ActionNode;
        node.m_param = m_param.Clone();
        node.actionContainer = actionContainer;
        node.m_TargetUnitIds = new List<int>(m_TargetUnitIds.ToArray());
        return node;
    }
}
