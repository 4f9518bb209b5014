/*
 * Keeps the player's saved audio levels and an AudioMixer in step. Each volume setter stores a 0–1
 * level in CPlayerSetting.AudioSetting and maps it linearly onto a named mixer parameter in
 * decibels. Start re-applies the stored levels so the mixer matches them on load. One-shot clips
 * play on an effects source or a separate voice source.
 */
using UnityEngine;
using UnityEngine.Audio;

public class CAudioManager : MonoBehaviour
{
	public AudioSource audioSource;
	public AudioSource audioSource_Voice;
	public AudioMixer audioMixer;

	public CB_UnitSoundboard DefaultSound;

	public const string BUTTON_DOWN = "ButtonDown";
	public const string BUTTON_CLICK = "ButtonClick";
	public const string BUTTON_UP = "ButtonUp";

	public void Start()
	{
		SetMusicVolume(GetMusicVolume());
		SetVoiceVolume(GetVoiceVolume());
		SetSFXVolume(GetSFXVolume());
	}

	#region Set Shit Here

	public void SetMusicVolume(float v)
	{
		CPlayerSetting.AudioSetting.MusicVolume = v;

		// Mathf.Lerp clamps v to 0–1, so 0 gives -80 dB, 0.5 gives -40 dB and 1 gives 0 dB.
		float dbv = Mathf.Lerp(-80f, 0f, v);
		audioMixer.SetFloat("MusicMasterVolume", dbv);
	}

	public void SetVoiceVolume(float v)
	{
		CPlayerSetting.AudioSetting.VoiceVolume = v;

		float dbv = Mathf.Lerp(-80f, 0f, v);
		audioMixer.SetFloat("VoiceMasterVolume", dbv);
	}

	public void SetSFXVolume(float v)
	{
		CPlayerSetting.AudioSetting.SFXVolume = v;

		float dbv = Mathf.Lerp(-80f, 0f, v);
		audioMixer.SetFloat("SFXMasterVolume", dbv);
	}

	public void SetSFXPitch(float v)
	{
		// Pitch goes to the mixer unchanged and, unlike volume, is not written to the player
		// settings.
		audioMixer.SetFloat("SFXMasterPitch", v);
	}
	#endregion

	#region Get Shit Here

	public float GetMusicVolume()
	{
		return CPlayerSetting.AudioSetting.MusicVolume;
	}

	public float GetVoiceVolume()
	{
		return CPlayerSetting.AudioSetting.VoiceVolume;
	}

	public float GetSFXVolume()
	{
		return CPlayerSetting.AudioSetting.SFXVolume;
	}
	#endregion

	#region Play Shit Here
	public void PlaySFX(AudioClip ac)
	{
		// PlayOneShot lets clips overlap on one source instead of cutting each other off.
		audioSource.PlayOneShot(ac, 1);
	}

	public void PlayVoice(AudioClip ac)
	{
		audioSource_Voice.PlayOneShot(ac, 1);
	}

	#endregion
}
