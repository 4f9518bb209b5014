/*
 * Drives one Animator state through a float speed parameter, with names hashed once. Play resumes
 * at the current normalized time clamped to 0..1, and SetLocation freezes the state at a given
 * time.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUI_AnimatorController {

	int _paramHash;
	int _statNamehash;
	Animator anim;
	int _layer;

	public CUI_AnimatorController(Animator animator, int layer, string speedParameterName, string stateName){
		anim = animator;
		_layer = layer;
		_paramHash = Animator.StringToHash(speedParameterName);
		_statNamehash = Animator.StringToHash(stateName);
	}

	public void Play(float speed){
		// Only activeSelf is checked, so an object that is active under an inactive parent still
		// gets the calls.
		if (anim.gameObject.activeSelf) {
			anim.SetFloat (_paramHash, speed);
			anim.Play (_statNamehash, _layer, Mathf.Clamp01 (anim.GetCurrentAnimatorStateInfo (_layer).normalizedTime));
		}
	}

	public void SetLocation(float normolizedTime){
		if (anim.gameObject.activeSelf) {
			anim.SetFloat (_paramHash, 0);
			anim.Play (_statNamehash, _layer, normolizedTime);
		}
	}

}
