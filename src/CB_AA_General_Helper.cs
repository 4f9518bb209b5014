/*
 * Component set in the inspector and read by SpawnEffect for damage timings and how long to wait.
 */
using UnityEngine;

public class CB_AA_General_Helper : MonoBehaviour {
	[Header( "Legacy" )]
	[Space( 10 )]
	public float[] DamageTiming = new float[1];
	public bool showDamageNumbers = true;
	public float Length = -1;
}
