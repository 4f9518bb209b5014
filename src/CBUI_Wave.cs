/*
 * Shows the wave counter. ShowWave fills the current and total texts, makes them fully transparent
 * and plays "WaveInOut". Update copies color to the logo and both texts every frame, so any change
 * to color, including one from the animator, reaches all three.
 */
using UnityEngine;
using System.Collections;

public class CBUI_Wave : MonoBehaviour
{
	public Color color;
	public SpriteRenderer logo;
	public CUI_TextView total;
	public CUI_TextView current;	
	public AudioClip sfx;
	public Animator anim;
	public Collider2D coll;
	
	void Awake ()
	{
		gameObject.SetActive(false);
		transform.localPosition = new Vector3(0,0,10);
	}

	void Update()
	{
		logo.color = color;
		total.Color = color;
		current.Color = color;
	}

	public void ShowWave(int curr,int max)
	{
		coll.enabled = true;
		gameObject.SetActive(true);
		current.m_text = curr.ToString();
		total.m_text = max.ToString();
		color = new Color(1,1,1,0);
		logo.color = color;
		total.Color = color;
		current.Color = color;
		anim.Play("WaveInOut");
		// Stopping old coroutines restarts the timing on each call: sound at 0.21 s, collider off
		// at 1.01 s, hidden at 4.01 s.
		StopAllCoroutines();
		StartCoroutine(WaitDiasable());
	}

	IEnumerator WaitDiasable()
	{
		yield return new WaitForSeconds(0.21f);
		CGlobalManager.Instance.AudioManager.PlaySFX(sfx);
		yield return new WaitForSeconds(0.8f);
		coll.enabled = false;
		yield return new WaitForSeconds(3f);
		gameObject.SetActive(false);
	}	
}
