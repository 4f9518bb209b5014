/*
 * Skill state that is read from and written to CSON: a cooldown countdown, its full length, an
 * action id and a free-form Param object. Setup starts the countdown at its full length, and
 * Available is true only once it reaches zero.
 */
using UnityEngine;

[System.Serializable]
public class CB_Skill : ICSONReadiable
{
    [CSONSerialization("CurrentCoolDown")]
    public int _cooldown;
    [CSONSerialization("CoolDown")]
    public int FullCoolDown;
    [CSONSerialization("ActionId")]
    public string Actionid = string.Empty;
    public CSON Param = new CSON();
    public int CoolDown
    {
        get
        {
            return _cooldown;
        }
        set
        {
            // Clamped to the range 0 to FullCoolDown. With FullCoolDown 3, setting 5 stores 3 and
            // setting -1 stores 0. With FullCoolDown 0 the value is always 0.
            _cooldown = Mathf.Clamp(value, 0, FullCoolDown);
        }
    }
    public void Setup()
    {
        CoolDown = FullCoolDown;
    }
    public bool Available()
    {
        return CoolDown == 0;
    }
    internal CB_Skill Clone()
    {
        // MemberwiseClone would share the same Param object, so Param is cloned separately.
        CB_Skill skill = MemberwiseClone() as CB_Skill;
        skill.Param = Param.Clone();
        return skill;
    }

    public void FromCSON(CSON cson)
    {
        Param = cson.Clone();
    }

    public void ToCSON(CSON cson)
    {
        // Param's entries go into the caller's CSON; the fields already written there keep their
        // current values.
        CSON fields = cson.Clone();
        cson.RepaceElement(Param);
        cson.RepaceElement(fields);
    }
}
