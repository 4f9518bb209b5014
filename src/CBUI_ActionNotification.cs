/*
 * Popup showing an action's name and cost that plays animator states "In" and "Out". Show returns
 * a rising id so callers can tell which show is the latest.
 */
using UnityEngine;
using UnityEngine.UI;

public class CBUI_ActionNotification : MonoBehaviour {


	public Animator animator;
	public Text ActionName;
	public Text ActionNameBase;
	public GameObject CostViewPerfab;
	public Transform CostViewTrs;
	CB_CostView _CostView;
	/// <summary>
	/// Created from CostViewPerfab under CostViewTrs on first use, so the cost view exists only
	/// once Show is called.
	/// </summary>
	CB_CostView CostView
	{
		get
		{
			if (_CostView == null)
			{
				_CostView = GameObject.Instantiate(CostViewPerfab).GetComponent<CB_CostView>();
				_CostView.transform.parent = CostViewTrs;
				_CostView.transform.Reset();
			}
			return _CostView;
		}
	}
	private void Start()
	{

	}

	private void Update()
	{
		
	}

	// 用于判断在多次激活通知时后面的哪一次 
	int _id = 0;
	public int Id
	{
		get
		{
			return _id;
		}
	}
	public int Show(int cost, CB_CostView.ColorType DelayType, string text)
	{
		gameObject.SetActive(true);
		CostView.SetNumber(cost);
		CostView.SetType(DelayType);
		ActionName.text = text;
		ActionNameBase.text = text;

		animator.Play("In");

		_id++;
		return _id;
	}

	public void Hide()
	{
		// Only plays the Out state and leaves the GameObject active, unlike Show, which activates
		// it.
		animator.Play("Out");
	}


}
