/*
 * Creates message boxes from a prefab and puts each one in the global overlay before setting it
 * up.
 */
using UnityEngine;
using System;

public class CUI_Utility : MonoBehaviour {
	[SerializeField]
	private GameObject MessageBoxPerfab;
	public CUI_MessageBox MessageBoxOk(string text)
	{
		var g = Instantiate (MessageBoxPerfab);
		g.gameObject.SetActive(true);
		var MB = g.GetComponent<CUI_MessageBox> ();
		CGlobalManager.Instance.UIOverlay.AddOverlayItem (MB);
		// The OK box dismisses itself on any accepted press.
		MB.Set (text, CUI_MessageBox.MessageBoxType.OK, (MB1, res) => {
			MB.Dismiss ();
		});
		return MB;
	}
	public CUI_MessageBox MessageBox(string text, CUI_MessageBox.MessageBoxType type,Action<CUI_MessageBox, CUI_MessageBox.Result> callback)
	{
		var g = Instantiate (MessageBoxPerfab);
		g.gameObject.SetActive(true);
		var MB = g.GetComponent<CUI_MessageBox> ();
		// The box is added to the overlay before Set, so its own Start does not add it again; here
		// the caller's callback has to dismiss the box, since nothing else does.
		CGlobalManager.Instance.UIOverlay.AddOverlayItem (MB);
		MB.Set (text, type, callback);
		return MB;
	}
}
