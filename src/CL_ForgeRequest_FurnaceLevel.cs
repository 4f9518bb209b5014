/*
 * Shows the player's forge level and a progress bar that eases toward the stored forge experience.
 * SetForgeLevel sets only the target. Each frame, Update moves the displayed value toward that
 * target and derives the level text and the bar geometry from it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CL_ForgeRequest_FurnaceLevel : MonoBehaviour
{
	private CUI_AnimatorController _anim = null;
	private CUI_AnimatorController animController
	{
		get
		{
			if (_anim == null)
			{
				_anim = new CUI_AnimatorController(animator, 0, "Speed", "Play");
			}
			return _anim;
		}
	}
	[SerializeField]
	private Animator animator;
	[SerializeField]
	private TextMeshProUGUI ForgeLevelNumber;
	[SerializeField]
	private RectTransform Bar;

	float expFrom = 0;
	float expTo = 0;

	public void Show(bool show, bool anim)
	{
		if (show)
		{
			if (anim)
			{
				animController.Play(-1f);
			}
			else
			{
				animController.SetLocation(0f);
			}

		}
		else
		{
			if (anim)
			{
				animController.Play(1f);
			}
			else
			{
				animController.SetLocation(1f);
			}
		}
	}

	int currentForgeLevelCache = -1;
	public void Update()
	{
		// Each frame closes 10*deltaTime of the remaining gap, about a sixth at 60 fps. Because
		// expFrom starts at 0, the first SetForgeLevel makes the bar count up from zero.
		expFrom = Mathf.Lerp(expFrom, expTo, 10f * Time.deltaTime);


		int currentForgeLevel = CPlayerInfo.GetForgeLevelFromTotalExp(Mathf.CeilToInt(expFrom));

		// The text is rewritten only when the level changes.
		if (currentForgeLevel != currentForgeLevelCache)
		{
			ForgeLevelNumber.text = currentForgeLevel.ToString();
			currentForgeLevelCache = currentForgeLevel;
		}

		// This is the fraction of the current level that is done. If the level started at 100 exp
		// and the next one at 300, an expFrom of 200 gives 0.5, which puts the bar at x -153 with
		// width 320.5.
		float levelProgress = (expFrom - CPlayerInfo.GetTotalExplFromForgeLevel(currentForgeLevel)) /
							((float)CPlayerInfo.GetTotalExplFromForgeLevel(currentForgeLevel + 1) - (float)CPlayerInfo.GetTotalExplFromForgeLevel(currentForgeLevel));

		Bar.localPosition = Vector3.Lerp(new Vector3(-306f, 0, 0), new Vector3(0, 0, 0), levelProgress);
		Bar.sizeDelta = Vector2.Lerp(new Vector2(15f, 21f), new Vector2(626f, 21f), levelProgress);
	}

	public void SetForgeLevel()
	{
		expTo = CGlobalManager.Instance.PlayerInfo.Forge.ForgeExp;

	}
}
