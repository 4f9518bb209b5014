/*
 * Makes the unit perform another action when the buff attaches. It looks up the action by
 * ActionId, builds a node for the unit, and fills its positions and targets either from the
 * triggering action node or from the unit itself. If the action is valid and a turn is in
 * progress, it appends the node to the current turn and starts playing it. The buff detaches right
 * after.
 */
using UnityEngine;
using CMath;

public class CB_Buff_DoAction : CB_Buff_General
{
    public class BuffInfo
    {
        [CSONSerialization("ActionId")] public string ActionId;
        public EDoType DoType;
    }

    public enum EDoType
    {
        ACTION_NODE,
        SELF
    }

    BuffInfo buffInfo;

    CB_ActionNode actionNode;
    public override string GetBuffClassName()
    {
        return "DoAction";
    }

    protected override void OnAttach()
    {
        buffInfo = CSON.FromCSON<BuffInfo>(buffData.m_param);

        actionNode = CSON.FromCSON<CB_ActionNode>(buffData.m_param);

        CB_ActionData actionData = CDatabase.getActionData(buffInfo.ActionId);
        // An unknown ActionId skips the whole action, but base attach and Detach still run.
        if (actionData != null)
        {
            //Build
            CB_ActionNode newActionNode = CB_ActionNode.Build(actionData, unitObject);
            if (buffInfo.DoType == EDoType.ACTION_NODE)
            {
                newActionNode.m_posUnitStart = actionNode.m_posUnitStart;
                newActionNode.m_posUnitEnd = actionNode.m_posUnitEnd;
                newActionNode.m_actionPosition = actionNode.m_actionPosition;
                newActionNode.m_param = actionNode.m_param.Clone();
                // A new list is built from the triggering node's target ids, so adding to it
                // leaves that node's list alone.
                newActionNode.m_TargetUnitIds = new System.Collections.Generic.List<int>(actionNode.m_TargetUnitIds.ToArray());
                newActionNode.m_direction = actionNode.m_direction;
            }
            else if (buffInfo.DoType == EDoType.SELF)
            {
                newActionNode.m_posUnitStart = unitObject.m_position;
                newActionNode.m_posUnitEnd = unitObject.m_position;
                newActionNode.m_actionPosition = unitObject.m_position;
                newActionNode.m_param = new CSON();
                newActionNode.m_TargetUnitIds = new System.Collections.Generic.List<int>();
                newActionNode.m_TargetUnitIds.Add(unitObject.m_id);
                newActionNode.m_direction = CGridVector.zero;
            }

            // Any target overrides the action point with the first target's position, so in
            // ACTION_NODE mode the copied action point only survives when the target list is
            // empty.
            if (newActionNode.m_TargetUnitIds.Count > 0)
            {
                newActionNode.m_actionPosition = CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(newActionNode.m_TargetUnitIds[0]).m_position;
            }

            if (actionData.m_action.Valid(unitObject, newActionNode) && CSingleton<CB_Manager>.Instance.m_currentTurnData != null)
            {
                CSingleton<CB_Manager>.Instance.m_currentTurnData.m_actions.Add(newActionNode);
                // Count - 1 is the index of the node just added.
                CB_Coroutine.StartNewCoroutine(unitObject.unitView.OnSingleAction(CSingleton<CB_Manager>.Instance.m_currentTurnData, CSingleton<CB_Manager>.Instance.m_currentTurnData.m_actions.Count - 1));
            }
        }

        base.OnAttach();



        Detach();
    }

    public override CB_Buff.CIcon GetIcon()
    {
        return null;
    }
}
