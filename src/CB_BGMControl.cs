/*
 * Singleton holding the music AudioSource, which Reset fills from this GameObject.
 */
using UnityEngine;

public class CB_BGMControl : CSingleton<CB_BGMControl>
{
	public AudioSource BGMAudioSource;

	private void Reset()
	{
		BGMAudioSource = GetComponent<AudioSource>();
	}

	private void Update()
	{
	}
}
