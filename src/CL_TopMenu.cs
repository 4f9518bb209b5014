/*
 * Drives the lobby's top menu: a home button that clears the URL history and goes to "Lobby", a
 * back button that steps back one URL, and an open/close toggle played on one animator clip in
 * either direction. Awake applies the starting open state without animation before the buttons are
 * wired.
 */
using UnityEngine;
using UnityEngine.UI;

public class CL_TopMenu : MonoBehaviour
{
    public Animator animator;
	public CUI_Button _homeBtn;
	public CUI_Button _backBtn;

	private bool IsOpened = true;

	public void Awake()
	{
		#region _Main_Menu_

		SetOpened(IsOpened, false);



		_homeBtn.OnPressed += (CUI_Button btn) =>
		{
			CGlobalManager.Lobby.UrlHistory.Clear();
			CSON param = new CSON();
			param["Animated"].Boolean = true;
			CUI_URL.Go("Lobby", param);
		};
		_backBtn.OnPressed += (CUI_Button btn) =>
		{
			CSingleton<CLobbyManager>.Instance.UrlBack();
		};
        #endregion
    }

	/// <summary>
	/// The clip "LobbyTopMenuOpen" runs from open at time 0 to closed at time 1. Speed -1 plays it
	/// toward open and speed 1 toward closed. With animation, it resumes from the current time
	/// clamped to 0–1, so a toggle partway through reverses from the current pose. Without
	/// animation, it jumps straight to the end state.
	/// </summary>
	public void SetOpened(bool open, bool animated)
	{
		#region _Main_Menu_
		IsOpened = open;
		if (animated)
		{
			if (IsOpened)
			{
				animator.SetFloat("ToogleOpenSpeed", -1);
			}
			else
			{
				animator.SetFloat("ToogleOpenSpeed", 1);
			}
			animator.Play("LobbyTopMenuOpen", 0, Mathf.Clamp01(animator.GetCurrentAnimatorStateInfo(0).normalizedTime));
		}
		else
		{
			if (IsOpened)
			{
				animator.SetFloat("ToogleOpenSpeed", -1f);
				animator.Play("LobbyTopMenuOpen", 0, 0f);
			}
			else
			{
				animator.SetFloat("ToogleOpenSpeed", 1);
				animator.Play("LobbyTopMenuOpen", 0, 1f);
			}
		}
		#endregion
	}
}
