/*
 * Serializable pair of a float time and a show-damage-number flag.
 */
using UnityEngine;

[System.Serializable]
public class CAA_DamageTiming {
    public float Time;
    public bool ShowDamageNumber;
	
}
