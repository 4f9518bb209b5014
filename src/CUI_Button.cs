/*
 * Turns mouse or single-touch input on a collider into down, up and press events, switching
 * between normal and pressed child objects. A press fires only when the release happens without
 * leaving the collider.
 */
using UnityEngine;

public class CUI_Button : MonoBehaviour{

	public enum EButtonState
	{
		NORMAL,
		PRESSED,
	}

	[SerializeField]
	private EButtonState _buttonState;

	[Space(10)]
	public GameObject NormalState;
	public GameObject PressedState;
	public EButtonState ButtonState{
		get{ return _buttonState; }
		// Hides both children before showing the one for the new state, so exactly one is visible
		// when both are assigned.
		set{
			_buttonState = value;
			if (NormalState != null) {
				NormalState.SetActive (false);
			}
			if (PressedState != null) {
				PressedState.SetActive (false);
			}
			switch (_buttonState) {
			case EButtonState.NORMAL:
				if (NormalState != null) {
					NormalState.SetActive (true);
				}
				break;
			case EButtonState.PRESSED:
				if (PressedState != null) {
					PressedState.SetActive (true);
				}
				break;
			}
		}
	}
	public delegate void OnButtonEvent(CUI_Button button);
	public event OnButtonEvent OnPressed;
	public event OnButtonEvent OnDown;
	public event OnButtonEvent OnUp;

	private bool exited  = false;

	void Start(){
		ButtonState = _buttonState;
	}

	private void OnMouseDown(){
		// Input is ignored when more than one finger touches, here and in the other handlers.
		if (Input.touchCount > 1) {
			return;
		}
		exited = false;
		if (enable) {
			ButtonState = EButtonState.PRESSED;
		}
		if (enable && !exited) {
			if(OnDown != null)
			{
				OnDown (this);
			}
		}
	}


	void OnMouseUp(){
		if (Input.touchCount > 1) {
			return;
		}
		if (enable) {
			ButtonState = EButtonState.NORMAL;
		}
		if (enable && OnUp != null) {
			OnUp (this);
		}
	}



	private void OnMouseExit(){
		// Set before the touch check, so leaving the button always cancels the press fired by
		// OnMouseUpAsButton.
		exited = true;
		if (Input.touchCount > 1) {
			return;
		}
		if (enable) {
			ButtonState = EButtonState.NORMAL;
		}
	}

	void OnMouseUpAsButton(){
		if (Input.touchCount > 1) {
			return;
		}
		if (enable && !exited) {
			if (OnPressed != null) {
				OnPressed (this);
			}
			ButtonState = EButtonState.NORMAL;
		} 
	}

	/// <summary>
	/// Removes only OnPressed handlers; subscribers to OnDown and OnUp stay attached.
	/// </summary>
	public void unSubAllEvent(){
		if (OnPressed == null) {
			return;

		}
		System.Delegate[] clientList = OnPressed.GetInvocationList ();
		foreach(var c  in clientList){
			OnPressed -= c as OnButtonEvent;
		}
	}

	private bool enable = true;
	public void setEnable(bool en){
		enable = en;
		ButtonState = EButtonState.NORMAL;
	}


}
