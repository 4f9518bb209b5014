/*
 * Serializable inspector row holding a time and a phase chosen from a dropdown, with a
 * custom-phase text field for the CUSTOM choice.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;


[Serializable]
public class CAA_TimePhaseSequence
{
    [HideLabel, HorizontalGroup("G", 0)]
    public float Time;

    [HideLabel, ValueDropdown("AllTimePhase"), HorizontalGroup("G", 0)]
    public string TimePhase;

    [HideLabel, ShowIf("IsCustomTimePhase"), HorizontalGroup("G", 0)]
    public string CutsomPhase;

    static string[] AllTimePhase { get { return CB_AnimationSequence.TimePhase.AllTimePhase; } }

    /// <summary>
    /// Drives ShowIf on CutsomPhase.
    /// </summary>
    public bool IsCustomTimePhase()
    {
        return TimePhase == "CUSTOM";
    }
}
