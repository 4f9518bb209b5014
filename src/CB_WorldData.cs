/*
 * Describes battle world state through an abstract view with two forms: a live world that owns and
 * changes units, and a snapshot built from a world. CB_WorldData_True keeps units by id, turn
 * order as a list of ids, team statuses and field buffs. Its active-unit arrays are rebuilt on
 * every read by filtering out dead units. Spawning and killing update the unit map, team lists and
 * queue together. Clone on either form returns a CB_WorldData_ViewOnly, which copies queue ids,
 * time tick and params and fills its own map and arrays with cloned units.
 */
using System;
using System.Collections.Generic;
using CMath;

[Serializable]
public abstract class CB_WorldData
{
    #region PropertiesNFields
    /// <summary>
    /// Units that are not dead and pass each property's test; the live world rebuilds these on each
    /// read, while the snapshot stores them at construction.
    /// </summary>
    public abstract CB_UnitObject[] m_activeTargetableUnits { get; }
    public abstract CB_UnitObject[] m_activeBlockUnits { get; }
    public abstract CB_UnitObject[] m_activeTickableUnits { get; }
    public abstract CB_UnitObject GetUnitObject(int id);
    /// <summary>
    /// Turn order as unit ids; m_unitQueue maps the same ids to unit objects.
    /// </summary>
    public abstract List<int> m_unitQueueId { get; }
    public abstract List<CB_UnitObject> m_unitQueue { get; }
    public abstract CB_UnitObject m_currentUnit { get; }
    public abstract int TimeTick { get; }
    public abstract CSON m_param { get; }
    #endregion

    /// <summary>
    /// Both forms return a CB_WorldData_ViewOnly, so cloning a live world gives a snapshot, never
    /// another live world.
    /// </summary>
    public abstract CB_WorldData Clone();
}

[Serializable]
public class CB_WorldData_ViewOnly : CB_WorldData
{
    /// <summary>
    /// Set only by the constructors; nothing in this class changes these fields afterwards.
    /// </summary>
    CB_UnitObject[] _activeTargetableUnits;
    CB_UnitObject[] _activeBlockUnits;
    CB_UnitObject[] _activeTickableUnits;
    CB_UnitObject _currentUnit;
    CSON _param = new CSON();
    List<int> _unitQueue;
    int _timetick;
    /// <summary>
    /// Cloned units keyed by id, filled by Clone calls that are separate from those filling the
    /// active arrays.
    /// </summary>
    Dictionary<int, CB_UnitObject> _units;

    #region PropertiesNFields
    public override CB_UnitObject[] m_activeTargetableUnits
    {
        get
        {
            return _activeTargetableUnits;
        }
    }

    public override CB_UnitObject[] m_activeBlockUnits
    {
        get
        {
            return _activeBlockUnits;
        }
    }

    public override CB_UnitObject[] m_activeTickableUnits
    {
        get
        {
            return _activeTickableUnits;
        }
    }

    public override CB_UnitObject m_currentUnit
    {
        get
        {
            return _currentUnit;
        }
    }

    public override CSON m_param
    {
        get
        {
            return _param;
        }
    }

    public override List<CB_UnitObject> m_unitQueue
    {
        get
        {
            // ConvertAll builds a new list on each read, so adding to or removing from the result
            // leaves _unitQueue unchanged; an id with no unit maps to null.
            return _unitQueue.ConvertAll(unitId => GetUnitObject(unitId));
        }
    }

    public override List<int> m_unitQueueId
    {
        get
        {
            return _unitQueue;
        }
    }

    public override int TimeTick
    {
        get
        {
            return _timetick;
        }
    }
    #endregion

    #region Constructors
    public CB_WorldData_ViewOnly(CB_WorldData_True trueWorld)
    {
        _param = trueWorld.m_param.Clone();
        // The source must have a current unit, because Clone is called on it directly.
        _currentUnit = trueWorld.m_currentUnit.Clone();
        // The queue id list is copied from the source, so edits to it reach only this
        // world.
        _unitQueue = new List<int>(trueWorld.m_unitQueueId);
        _timetick = trueWorld.TimeTick;
        _units = new Dictionary<int, CB_UnitObject>();
        foreach (var unit in trueWorld.m_allUnits)
        {
            _units[unit.Key] = unit.Value.Clone();
        }
        // Each active array is read once from the source, which on a live world filters the units
        // at that moment.
        var s_au = trueWorld.m_activeTargetableUnits;
        _activeTargetableUnits = new CB_UnitObject[s_au.Length];
        for (int i = 0; i < s_au.Length; i++)
        {
            _activeTargetableUnits[i] = s_au[i].Clone();
        }
        var s_bu = trueWorld.m_activeBlockUnits;
        _activeBlockUnits = new CB_UnitObject[s_bu.Length];
        for (int i = 0; i < s_bu.Length; i++)
        {
            _activeBlockUnits[i] = s_bu[i].Clone();
        }
        var s_tu = trueWorld.m_activeTickableUnits;
        _activeTickableUnits = new CB_UnitObject[s_tu.Length];
        for (int i = 0; i < s_tu.Length; i++)
        {
            _activeTickableUnits[i] = s_tu[i].Clone();
        }
    }

    public CB_WorldData_ViewOnly(CB_WorldData_ViewOnly world)
    {
        _param = world.m_param.Clone();
        _currentUnit = world.m_currentUnit.Clone();
        _unitQueue = new List<int>(world.m_unitQueueId);
        _timetick = world.TimeTick;
        _units = new Dictionary<int, CB_UnitObject>();
        // The source's private map is read directly, since the abstract type exposes units only by
        // id.
        foreach (var unit in world._units)
        {
            _units[unit.Key] = unit.Value.Clone();
        }
        var s_au = world.m_activeTargetableUnits;
        _activeTargetableUnits = new CB_UnitObject[s_au.Length];
        for (int i = 0; i < s_au.Length; i++)
        {
            _activeTargetableUnits[i] = s_au[i].Clone();
        }
        var s_bu = world.m_activeBlockUnits;
        // Unlike the constructor from a live world, this one accepts null block or tickable arrays
        // and leaves its own copies null.
        if (s_bu != null)
        {
            _activeBlockUnits = new CB_UnitObject[s_bu.Length];
            for (int i = 0; i < s_bu.Length; i++)
            {
                _activeBlockUnits[i] = s_bu[i].Clone();
            }
        }
        var s_tu = world.m_activeTickableUnits;
        if (s_tu != null)
        {
            _activeTickableUnits = new CB_UnitObject[s_tu.Length];
            for (int i = 0; i < s_tu.Length; i++)
            {
                _activeTickableUnits[i] = s_tu[i].Clone();
            }
        }
    }
    #endregion

    public override CB_UnitObject GetUnitObject(int id)
    {
        // Unknown ids give null rather than throwing.
        if (_units.ContainsKey(id))
        {
            return _units[id];
        }
        return null;
    }

    public override CB_WorldData Clone()
    {
        return new CB_WorldData_ViewOnly(this);
    }
}

[Serializable]
public class CB_WorldData_True : CB_WorldData
{
    /// <summary>
    /// Id of the acting unit; m_currentUnit looks it up and gives null when no unit has this id.
    /// </summary>
    public int m_currentUnitId;
    public int _timeTick;
    Dictionary<int, CB_UnitObject> _units = new Dictionary<int, CB_UnitObject>();
    /// <summary>
    /// Turn order as unit ids; the object list is rebuilt from these on each read of m_unitQueue.
    /// </summary>
    List<int> _unitQueue = new List<int>();

    public List<CB_FieldBuff> m_fieldBuffs = new List<CB_FieldBuff>();
    CSON param = new CSON();
    public Dictionary<EB_Team, CB_TeamStatus> m_teamStatus = new Dictionary<EB_Team, CB_TeamStatus>();
    #region PropertiesNFields
    public Dictionary<int, CB_UnitObject> m_allUnits
    {
        get
        {
            return _units;
        }
    }

    public override CB_UnitObject GetUnitObject(int id)
    {
        if (_units.ContainsKey(id))
        {
            return _units[id];
        }
        return null;
    }

    public override List<int> m_unitQueueId
    {
        get
        {
            return _unitQueue;
        }
    }

    public void SetUnitQueue(List<int> q)
    {
        // The given list is stored as is, so later changes the caller makes to it also change the
        // queue.
        _unitQueue = q;
    }

    public override List<CB_UnitObject> m_unitQueue
    {
        get
        {
            return _unitQueue.ConvertAll(unitId => GetUnitObject(unitId));
        }
    }

    public void SetUnitQueue(List<CB_UnitObject> q)
    {
        // Only the ids are kept; units are looked up again by id on each read.
        _unitQueue = q.ConvertAll(unitObj => unitObj.m_id);
    }

    public override CB_UnitObject m_currentUnit
    {
        get
        {
            return GetUnitObject(m_currentUnitId);
        }
    }

    public override CB_UnitObject[] m_activeTargetableUnits
    {
        get
        {
            var pq = new List<CB_UnitObject>();
            foreach (var ut in _units)
            {
                // A unit counts as dead only when its Health status string is "Dead"; a targetable
                // unit also needs its Targetable status to be true.
                if (ut.Value.GetStatus("Health").String != "Dead" && ut.Value.GetStatus("Targetable").Boolean)
                {
                    pq.Add(ut.Value);
                }
            }
            return pq.ToArray();
        }
    }
    public override CB_UnitObject[] m_activeBlockUnits
    {
        get
        {
            var pq = new List<CB_UnitObject>();
            foreach (var ut in _units)
            {
                // Blocking comes from the unit's own m_block flag, not from a status entry.
                if (ut.Value.GetStatus("Health").String != "Dead" && ut.Value.m_block)
                {
                    pq.Add(ut.Value);
                }
            }
            return pq.ToArray();
        }
    }
    public override CB_UnitObject[] m_activeTickableUnits
    {
        get
        {
            var pq = new List<CB_UnitObject>();
            foreach (var ut in _units)
            {
                // Tickability comes from the unit's data rather than from its status.
                if (ut.Value.GetStatus("Health").String != "Dead" && ut.Value.unitData.m_tickable)
                {
                    pq.Add(ut.Value);
                }
            }
            return pq.ToArray();
        }
    }

    public void AttachFieldBuff(string classname,CSON param)
    {
        var fieldBuff = CB_FieldBuff.Create(classname);
        var fieldBuffData = new CB_FieldBuffData();
        fieldBuffData.m_buffID = CGlobalID.Get();
        fieldBuffData.m_fieldBuffTypeName = fieldBuff.GetBuffClassName();
        fieldBuffData.m_param = param;
        fieldBuff.Setup(fieldBuffData);
        m_fieldBuffs.Add(fieldBuff);
        // BaseOnAttach is called only after setup and after the buff is added to m_fieldBuffs, so
        // the hook runs with the buff already listed.
        fieldBuff.BaseOnAttach();
    }

    public override CSON m_param
    {
        get
        {
            return param;
        }
    }
    #endregion

    #region Constructors
    public CB_WorldData_True()
    {
        // All four teams get a status and team data up front, so SpawnUnit and KillUnit always
        // find an entry for these teams.
        m_teamStatus.Add(EB_Team.Player1, new CB_TeamStatus());
        m_teamStatus.Add(EB_Team.Player2, new CB_TeamStatus());
        m_teamStatus.Add(EB_Team.World, new CB_TeamStatus());
        m_teamStatus.Add(EB_Team.Enemy, new CB_TeamStatus());

        m_teamStatus[EB_Team.Player1].teamData = new CB_TeamData();
        m_teamStatus[EB_Team.Player1].teamData.m_teamName = EB_Team.Player1;
        m_teamStatus[EB_Team.Player2].teamData = new CB_TeamData();
        m_teamStatus[EB_Team.Player2].teamData.m_teamName = EB_Team.Player2;
        m_teamStatus[EB_Team.World].teamData = new CB_TeamData();
        m_teamStatus[EB_Team.World].teamData.m_teamName = EB_Team.World;
        m_teamStatus[EB_Team.Enemy].teamData = new CB_TeamData();
        m_teamStatus[EB_Team.Enemy].teamData.m_teamName = EB_Team.Enemy;
    }
    #endregion

    public CB_UnitObject SpawnUnit(CB_UnitData unitData, CSON param, CGridVector pos, CRotation rotation, EB_Team team, int teamIndex = -1)
    {
        // A negative index means append: with three units already on the team, the new unit gets
        // index 3.
        if (teamIndex < 0)
        {
            teamIndex = m_teamStatus[team].m_units.Count;
        }
        var newUnit = new CB_UnitObject(unitData, param)
        {
            m_id = CGlobalID.Get(),
            m_team = team,
            m_teamIndex = teamIndex,
            m_position = pos,
            m_rotation = rotation,
        };
        // The unit always goes into the map and its team list, but it joins the turn queue only
        // when its data is queueable.
        m_allUnits[newUnit.m_id] = newUnit;
        m_teamStatus[newUnit.m_team].m_units.Add(newUnit.m_id);
        if (newUnit.unitData.m_queueable)
        {
            // m_unitQueueId returns the stored list itself, so this Add changes the real queue.
            m_unitQueueId.Add(newUnit.m_id);
        }
        return newUnit;
    }

    public override int TimeTick
    {
        get
        {
            return _timeTick;
        }
    }

    public void KillUnit(CB_UnitObject unitToKill)
    {
        // Buffs are looped over as a copied array, so a buff's BaseOnUnitDead can add or remove
        // field buffs without breaking the loop.
        var fieldBuffsTemp = m_fieldBuffs.ToArray();
        foreach (var buff in fieldBuffsTemp)
        {
            buff.BaseOnUnitDead(unitToKill);
        }
        // The unit leaves the queue and its team but stays in the unit map; the active arrays skip
        // it only once its Health status reads "Dead".
        m_unitQueueId.Remove(unitToKill.m_id);
        m_teamStatus[unitToKill.m_team].m_units.Remove(unitToKill.m_id);
        CB_Manager.Instance.ExtraTarget.OnUnitDead(unitToKill);
    }

    public override CB_WorldData Clone()
    {
        return new CB_WorldData_ViewOnly(this);
    }
}
