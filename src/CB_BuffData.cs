/*
 * Serializable record of one buff on a unit, holding its class name, instance id, parameters and
 * caster id; the buff object is built lazily from the class name.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

[Serializable]
public class CB_BuffData
{
    private CB_Buff _buff;

    public CB_Buff m_buff
    {
        get
        {
            if (_buff == null)
            {
                _buff = CB_Buff.Create(m_buffClassName);
            }
            return _buff;
        }
        set
        {
            if (_buff == null)
            {
                _buff = value;
            }
        } 
    }

    public string m_buffClassName;
    public int m_buffInstanceID;
    public CSON m_param;

    public int m_casterID;

    public CB_UnitObject casterUnitObject
    {
        get { return CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(m_casterID); }
    }

    public CB_BuffData Clone()
    {
        // MemberwiseClone copies the buff reference too, so the clone shares the buff object; only
        // m_param is cloned separately.
        CB_BuffData result = (CB_BuffData) (this.MemberwiseClone());
        result.m_param = m_param.Clone();
        return result;
    }
}
