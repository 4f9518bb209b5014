/*
 * Singleton panel that hides itself on every enable; Show toggles its wrapper and can play an
 * entry animation or a fade-out trigger.
 */
using UnityEngine;

public class CBUI_EnemyMovingPanel : CSingleton<CBUI_EnemyMovingPanel>
{
	public GameObject Wrap;
	public Animator animator;

	protected override void OnEnable()
	{
		base.OnEnable();
		Show(false, false);
	}

	public void Show(bool show, bool anim)
	{
		Wrap.SetActive(show);
		if (anim)
		{
			if (show)
			{
				animator.Play("EnemyMovingIn");
			}
			else
			{
				animator.SetTrigger("FadeOut");
			}
		}
	}
}
