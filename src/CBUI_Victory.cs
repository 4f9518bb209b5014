/*
 * Plays the victory banner. Play enables the animator and runs a timed sequence: at 0.8 s it stops
 * the BGM and plays a hit sound, at 1.6 s it plays its own audio and sets canOut, and at 4.6 s it
 * calls GoToResult. Clicks before canOut do nothing.
 */
using UnityEngine;
using System.Collections;

public class CBUI_Victory : MonoBehaviour
{
	public Animator anim;
	public AudioSource audio;

	public AudioClip hitsfx;

	bool canOut;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void Play()
	{
		anim.enabled = true;
		StartCoroutine(WaitOut());
	}

	IEnumerator WaitOut()
	{
		yield return new WaitForSeconds(0.8f);
		if(CSingleton<CB_BGMControl>.Instance != null && CSingleton<CB_BGMControl>.Instance.BGMAudioSource != null)
		{
			CSingleton<CB_BGMControl>.Instance.BGMAudioSource.Stop();
		}
		CGlobalManager.Instance.AudioManager.PlaySFX(hitsfx);
		yield return new WaitForSeconds(0.8f);
		audio.Play();
		canOut = true;
		yield return new WaitForSeconds(3f);
		OnMouseDown();
	}

	void OnMouseDown()
	{
		if(canOut)
		{
			CSingleton<CB_Manager>.Instance.GoToResult();
		}
	}
}
