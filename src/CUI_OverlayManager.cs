/*
 * Keeps a list of overlay items under one parent and stacks them along z. It deactivates itself
 * three seconds after the list becomes empty. Adding an item reactivates it and cancels that
 * pending shutdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CUI_OverlayManager : MonoBehaviour {

	[SerializeField]
	private Transform overlayitemParent;
	// Use this for initialization
	void Start () {
		if (HasOverlayItem == false) {
			StartCoroutine (DisableSelf());
			return;
		}
	}

	public bool HasOverlayItem{ 
		get {
			return AllItems.Count >0;
		}
	}

	public void AddOverlayItem(CUI_OverlayItem item)
	{
		if (!IsItemInManage (item)) {
			
			gameObject.SetActive(true);
			AllItems.Add(item);
			item.transform.parent = overlayitemParent;
			item.transform.localScale = Vector3.one;
			item.transform.localRotation = Quaternion.identity;
			item.SetUp (this);
			RePosition ();
			// Stops every coroutine on this component, which cancels a pending DisableSelf.
			StopAllCoroutines ();
		}
	}

	public void RemoveOverlayItem(CUI_OverlayItem item)
	{
		// Removing an item that is not in the list still repositions the rest and may schedule a
		// shutdown.
		AllItems.Remove (item);
		RePosition ();
		if (!HasOverlayItem) {
			StartCoroutine (DisableSelf());
			return;
		}
	}

	public bool IsItemInManage(CUI_OverlayItem item)
	{
		return (AllItems.IndexOf (item) >= 0);
	}


	private List<CUI_OverlayItem> AllItems = new List<CUI_OverlayItem>();

	private void RePosition()
	{
		float height = 0;
		// Heights add up from the newest item: with three default items, the last added sits at z
		// 100, the middle one at 200 and the first at 300.
		for (int i = AllItems.Count -1 ;i >= 0;i--) {
			height += AllItems [i].ZHeight ();
			AllItems [i].transform.localPosition = new Vector3 (0, 0, height);
		}
	}

	IEnumerator DisableSelf()
	{
		yield return new WaitForSeconds (3);
		gameObject.SetActive (false);
	}
}
