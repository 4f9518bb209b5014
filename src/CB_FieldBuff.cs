/*
 * Pairs serializable buff settings with a runtime buff object. CB_FieldBuffData stores a type
 * name, an id and parameters, and its m_buff property builds the matching CB_FieldBuff through
 * Create on first read. CB_FieldBuff subclasses override the protected hooks, and the public Setup
 * and Base methods forward to them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class CB_FieldBuffData
{
    public string m_fieldBuffTypeName;
    public int m_buffID;
    public CSON m_param;

    //コードで生成した物は入れる
    private CB_FieldBuff _buff;
    public CB_FieldBuff m_buff
    {
        get
        {
            // Creation is lazy. For an unknown type name Create returns null, so the next read
            // tries again.
            if(_buff == null)
            {
                _buff = CB_FieldBuff.Create(m_fieldBuffTypeName);
            }
            return _buff;
        }
        set
        {
            // The setter only works while no buff exists yet; once one is set or created, later
            // assignments are ignored.
            if (_buff == null)
            {
                _buff = value;
            }
        }
    }
    public CB_FieldBuffData Clone()
    {
        // MemberwiseClone copies the _buff reference, so the clone shares the same buff object,
        // and only m_param gets its own Clone.
        CB_FieldBuffData clone = this.MemberwiseClone() as CB_FieldBuffData;
        clone.m_param = m_param.Clone();
        return clone;
    }
}

public abstract class CB_FieldBuff
{
    public abstract string GetBuffClassName();

    protected CB_FieldBuffData fieldBuffData = new CB_FieldBuffData();

    protected CB_FieldBuff()
    {
    }

    protected virtual void OnSetup() { }
    protected virtual void OnAttach() { }
    protected virtual void OnDetach() { }
    protected virtual void OnUnitDead(CB_UnitObject deadunit) { }
    protected virtual void OnUnitSpawn(CB_UnitObject spawnunit) { }
    protected virtual void OnSpawnUnitPhase() { }
    protected virtual void OnGameStart() { }
    protected virtual IEnumerator OnCustomEvent(string eventName, CSON param) { yield break;}

    public void Setup(CB_FieldBuffData fbd)
    {
        fieldBuffData = fbd;
        OnSetup();
    }

    public void BaseOnAttach()
    {
        OnAttach();
    }

    public void BaseOnUnitDead(CB_UnitObject deadunit)
    {
        OnUnitDead(deadunit);
    }

    public void BaseOnSpawnUnitPhase()
    {
        OnSpawnUnitPhase();
    }

    public void BaseOnUnitSpawn(CB_UnitObject spawnunit)
    {
        OnUnitSpawn(spawnunit);
    }

    public IEnumerator BaseOnCustomEvent(string eventName, CSON param)
    {
        IEnumerator ie = CB_Coroutine.StartSeamlessCoroutine(OnCustomEvent(eventName, param));
        // The wrapped enumerator is stepped here and each value is yielded again, so the caller
        // drives the hook one step at a time.
        while (ie.MoveNext())
        {
            yield return ie.Current;
        }
    }

    public static CB_FieldBuff Create(string typename)
    {
        switch (typename)
        {
            case "Wave":
                return new CB_FieldBuff_Wave();
        }
        return null;
    }
}
