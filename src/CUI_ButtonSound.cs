/*
 * Plays sounds for a CUI_Button's down, press and up events by subscribing handlers in Start. Each
 * event can play a clip from the default sound set, found by id, and an assigned clip, both at
 * once.
 */
using UnityEngine;

public class CUI_ButtonSound : MonoBehaviour {

	public CUI_Button button;
	public AudioClip ButtonDown;
	public AudioClip ButtonClick;
    public AudioClip ButtonUp;

    public string ButtonDownSoundId = "ButtonDown";
	public string ButtonClickSoundId = "ButtonClick";
    public string ButtonUpSoundId = "ButtonUp";

    void Reset(){
		button = GetComponent<CUI_Button> ();
	}

	void Start(){
		// Registered as an OnPressed handler, so the button's unSubAllEvent also removes the click
		// sound, while the down and up sounds remain.
		button.OnPressed += (CUI_Button btn) => {
            // An empty id turns off the sound-set clip for that event, leaving only the assigned
            // clip.
            if (!string.IsNullOrEmpty(ButtonClickSoundId))
            {
                CGlobalManager.Instance.AudioManager.PlaySFX(CGlobalManager.Instance.AudioManager.DefaultSound.GetRandomClipById(ButtonClickSoundId));
            }
			if(ButtonClick!= null)
            {	   
                CGlobalManager.Instance.AudioManager.PlaySFX(ButtonClick);
            }
        };

		button.OnDown += (CUI_Button btn) => {
            if (!string.IsNullOrEmpty(ButtonDownSoundId))
            {
                CGlobalManager.Instance.AudioManager.PlaySFX(CGlobalManager.Instance.AudioManager.DefaultSound.GetRandomClipById(ButtonDownSoundId));
            }
            if(ButtonDown != null)
            {
		        CGlobalManager.Instance.AudioManager.PlaySFX (ButtonDown);
            }
		};

        button.OnUp += (CUI_Button btn) =>
        {
            if (!string.IsNullOrEmpty(ButtonUpSoundId))
            {
                CGlobalManager.Instance.AudioManager.PlaySFX(CGlobalManager.Instance.AudioManager.DefaultSound.GetRandomClipById(ButtonUpSoundId));
            }
            if(ButtonUp != null)
            {
                CGlobalManager.Instance.AudioManager.PlaySFX(ButtonUp);
            }
         };
	}

	void Update () {
		
    }
}
