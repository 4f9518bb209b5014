/*
 * Serializable pair of a float time and an AudioClip, with no logic.
 */
using System;
using UnityEngine;
[Serializable]
public class CAA_AudioTiming
{
	public float Time;

	public AudioClip AudioClip;
}
