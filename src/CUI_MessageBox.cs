/*
 * Animated message box in the overlay that shows either an OK button or Yes and No buttons and
 * reports the pressed one to a callback. After Set, presses count only once the 0.3 second intro
 * has passed and before Dismiss. Dismiss removes the box from its overlay manager, plays the outro
 * and destroys the object a second later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class CUI_MessageBox : CUI_OverlayItem
{
    public enum MessageBoxType
    {
        OK,
        YES_NO,
    }
    public enum Result
    {
        OK,
        YES,
        NO,
    }

    [SerializeField]
    private Text Message;
    [SerializeField]
    private Button Ok;
    [SerializeField]
    private Button Yes;
    [SerializeField]
    private Button No;
    [SerializeField]
    private Animator anim;
    private Action<CUI_MessageBox,Result> _callback;
    // Use this for initialization
    void Start()
    {
        Ok.onClick.AddListener(() =>
        {
            // Each button forwards its result only while presses are allowed and a callback is
            // set.
            if(canPress && _callback != null)
                _callback(this,Result.OK);
        });
        Yes.onClick.AddListener(() =>
        {
			if(canPress && _callback != null)
                _callback(this,Result.YES);
        });
        No.onClick.AddListener(() =>
        {
			if(canPress && _callback != null)
                _callback(this,Result.NO);
        });
		// Registers itself if nothing else added it, because the overlay manager's SetUp provides
		// the reference that Dismiss uses.
		if(!CGlobalManager.Instance.UIOverlay.IsItemInManage(this))
			CGlobalManager.Instance.UIOverlay.AddOverlayItem(this);
    }

    public void Set(string text,MessageBoxType type, Action<CUI_MessageBox, Result> callback)
    {
        if (type == MessageBoxType.OK)
        {
            Yes.gameObject.SetActive(false);
            No.gameObject.SetActive(false);
            Ok.gameObject.SetActive(true);
        }
        else if (type == MessageBoxType.YES_NO)
        {
            Yes.gameObject.SetActive(true);
            No.gameObject.SetActive(true);
            Ok.gameObject.SetActive(false);
        }
        _callback = callback;
        Message.text = text;

		// Every Set blocks presses and starts its own timer, even for a box that is already shown.
		canPress = false;
        anim.Play("MessageBoxIn");
        StartCoroutine(WaitAnim());
    }
	private bool canPress = false;
    IEnumerator WaitAnim()
    {
        yield return new WaitForSeconds(0.3f);
        // A Dismiss during the intro keeps presses blocked.
        canPress = !dismissed;
    }

	bool dismissed = false;
    public override void Dismiss()
    {
		// Repeated calls return here, so removal and destruction happen once; UIOverlayManager
		// must already be set through SetUp.
		if (dismissed)
			return;
		dismissed = true;
		canPress = false;
        UIOverlayManager.RemoveOverlayItem(this);
        anim.Play("MessageBoxOut");
        StartCoroutine(WaitDestory());
    }

    IEnumerator WaitDestory()
    {
        yield return new WaitForSeconds(1.0f);
        Destroy(this.gameObject);
    }
}
