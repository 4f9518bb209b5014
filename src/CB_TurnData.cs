/*
 * Turn state comes in two forms behind one abstract view. CB_TurnData_True is the live turn: when
 * built, it points at the true world and takes its max SP from CB_Setting and its time tick from
 * that world. It works out current SP from the queued actions each time SP is read. Cloning either
 * kind yields CB_TurnData_ViewOnly, a fixed copy whose values are captured when it is built.
 * Copying from the live turn also clones the world, while copying a view-only turn reuses the same
 * world object. The current unit is always read through the world data.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CB_TurnData
{
    public abstract int m_turnNumber { get; }
    public abstract int m_TimeTick { get; }
    public abstract List<CB_ActionNode> m_actions { get; }
    public abstract int m_Max_SP { get; }
    public abstract int m_currentSP { get; }
    /// <summary>
    /// Not stored on the turn; it always follows whatever unit the world data reports.
    /// </summary>
    public CB_UnitObject m_currentUnit { get { return m_worldData.m_currentUnit; } }
    public abstract CB_WorldData m_worldData { get; }
    public abstract CB_TurnData Clone();
}

public class CB_TurnData_True : CB_TurnData
{
    public int _turnNumber;
    public int _TimeTick;
    public List<CB_ActionNode> _actions = new List<CB_ActionNode>();
    public int _Max_SP = 1;
    CB_WorldData_True _trueWorld;
	public CB_TurnData_True(CB_UnitObject uniObj, CB_WorldData_True trueWorld)
    {
        // _turnNumber is not set here, so it stays 0 unless assigned later.
        _trueWorld = trueWorld;
        _Max_SP = CB_Setting.MAX_SP;
        _TimeTick = trueWorld.TimeTick;
    }

    public override int m_turnNumber
    {
        get
        {
            return _turnNumber;
        }
    }

    public override int m_TimeTick
    {
        get
        {
            return _TimeTick;
        }
    }

    public override List<CB_ActionNode> m_actions
    {
        get
        {
            return _actions;
        }
    }

    public override int m_Max_SP
    {
        get
        {
            return _Max_SP;
        }
    }

    public override int m_currentSP
    {
        get
        {
            // Remaining SP is max SP minus the SP cost of every queued action. With max 12 and
            // actions costing 3 and 4, it is 5. Nothing here stops the result from going negative.
            int totalCost = 0;
            for (int i = 0; i < m_actions.Count; i++)
            {
                totalCost += m_actions[i].actionContainer.m_actionData.m_action.SPCost();
            }
            return m_Max_SP - totalCost;
        }
    }

    public override CB_WorldData m_worldData
    {
        get
        {
            return _trueWorld;
        }
    }

    public override CB_TurnData Clone()
    {
        // Cloning the live turn produces a view-only snapshot, not another live turn.
        return new CB_TurnData_ViewOnly(this);
    }
}

public class CB_TurnData_ViewOnly : CB_TurnData
{
    int _turnNumber;
    int _timeTick;
    List<CB_ActionNode> _actions;
    int _max_sp;
    int _currentSP;
    CB_WorldData _worldData;
    public CB_TurnData_ViewOnly(CB_TurnData_True turnData)
    {
        // SP is captured once, so actions queued on the live turn later do not change this value.
        _currentSP = turnData.m_currentSP;
        _max_sp = turnData.m_Max_SP;
        _timeTick = turnData.m_TimeTick;
        _turnNumber = turnData.m_turnNumber;
        // The world is cloned, so the view holds its own world object instead of the live one.
        _worldData = turnData.m_worldData.Clone();
        // The list is new, but its action nodes are the same objects as in the source.
        _actions = new List<CB_ActionNode>(turnData.m_actions);
    }

    public CB_TurnData_ViewOnly(CB_TurnData_ViewOnly turnData)
    {
        _currentSP = turnData.m_currentSP;
        _max_sp = turnData.m_Max_SP;
        _timeTick = turnData.m_TimeTick;
        _turnNumber = turnData.m_turnNumber;
        // Unlike the copy from the live turn, this one shares the source view's world object.
        _worldData = turnData.m_worldData;
        _actions = new List<CB_ActionNode>(turnData.m_actions);
    }

    public override int m_turnNumber
    {
        get
        {
            return _turnNumber;
        }
    }

    public override int m_TimeTick
    {
        get
        {
            return _timeTick;
        }
    }

    public override List<CB_ActionNode> m_actions
    {
        get
        {
            return _actions;
        }
    }

    public override int m_Max_SP
    {
        get
        {
            return _max_sp;
        }
    }

    public override int m_currentSP
    {
        get
        {
            return _currentSP;
        }
    }

    public override CB_WorldData m_worldData
    {
        get
        {
            return _worldData;
        }
    }

    public override CB_TurnData Clone()
    {
        return new CB_TurnData_ViewOnly(this);
    }
}
