/*
 * Plays a sound effect on pointer down, pointer up and click of a Unity UI button, picking a
 * random clip for each configured id from the audio manager's default sound set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class CUI_UGUIButtonSound : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public Button button;

	public string ButtonDownSoundId = "ButtonDown";
	public string ButtonClickSoundId = "ButtonClick";
	public string ButtonUpSoundId = "ButtonUp";

    void Reset()
    {
        // Fills the button reference when the component is added or reset in the editor.
        button = GetComponent<Button>();
    }
	// Use this for initialization
	void Start () {
		button.onClick.AddListener (() => {
			// An empty id turns off this sound; the same check guards the down and up sounds.
			if(!string.IsNullOrEmpty(ButtonClickSoundId))
				CGlobalManager.Instance.AudioManager.PlaySFX(CGlobalManager.Instance.AudioManager.DefaultSound.GetRandomClipById(ButtonClickSoundId));
		});
	}
	
	
	/// <summary>
	/// OnMouseDown and OnMouseUp fire only for colliders; on a Unity UI element the pointer
	/// handlers below call them.
	/// </summary>
	void OnMouseDown()
	{
		if(!string.IsNullOrEmpty(ButtonDownSoundId))
			CGlobalManager.Instance.AudioManager.PlaySFX(CGlobalManager.Instance.AudioManager.DefaultSound.GetRandomClipById(ButtonDownSoundId));
	}


	public void OnPointerDown(PointerEventData eventData)
	{
		OnMouseDown();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		OnMouseUp();
	}

	void OnMouseUp()
	{
		if(!string.IsNullOrEmpty(ButtonUpSoundId))
			CGlobalManager.Instance.AudioManager.PlaySFX(CGlobalManager.Instance.AudioManager.DefaultSound.GetRandomClipById(ButtonUpSoundId));
	}
}
