/*
 * Shows an icon and a text line on a panel that slides in from x = -900 over 0.5 s using iTween,
 * and slides back out after 2 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CB_Dialog : MonoBehaviour
{
	public SpriteRenderer icon;
	public Text dialog;
	public GameObject wrap;

	public void Show (Sprite iconsp, string line)
	{
		icon.sprite = iconsp;
		dialog.text = line;
		wrap.transform.localPosition = new Vector3 (-900, 0, 0);
		iTween.MoveTo (wrap, iTween.Hash ("position", new Vector3 (0, 0, 0), "time", 0.5f, "islocal", true));
		// Cancels a pending slide-out, so each new line restarts the 2-second display.
		StopAllCoroutines ();
		StartCoroutine (SetDied ());
	}

	private IEnumerator SetDied ()
	{
		yield return new WaitForSeconds (2f);
		iTween.MoveTo (wrap, iTween.Hash ("position", new Vector3 (-900, 0, 0), "time", 0.5f, "islocal", true));
	}
}
