/*
 * Shows an item's icon, name and description from database data, an optional text label, and a
 * detail board that stays visible only while the button is held.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CItemView : MonoBehaviour {
	public SpriteRenderer ItemRenderer;
	public TextMeshPro Text;
	public UnityEngine.UI.Text ItemName;
	public UnityEngine.UI.Text ItemDiscription;

	public CUI_Button button;
	public GameObject DetailBoard;

	// Use this for initialization
	void Start () {
		button.OnDown += (CUI_Button btn) => {
			DetailBoard.gameObject.SetActive(true);
			// The board's scale is set to the inverse of this view's parent scale, so a parent
			// scale of 2 gives 0.5; a zero component gives infinity.
			var localScale = transform.transform.parent.localScale;
			localScale.x = 1/localScale.x;
			localScale.y = 1/localScale.y;
			localScale.z = 1/localScale.z;
			DetailBoard.transform.localScale = localScale;
		};
		button.OnUp += (CUI_Button btn) => {
			DetailBoard.gameObject.SetActive(false);
		};
		// The board starts hidden until the first press.
		DetailBoard.gameObject.SetActive (false);
	}

	public void Set(string itemId)
	{
		CItemData data = CDatabase.getItemData (itemId);
		// This checks the looked-up data, so a null result does not reach Set.
		if (data != null)
			Set (data);
	}

	public void Set(CItemData itemData)
	{
		ItemRenderer.sprite = itemData.m_icon;
		ItemName.text = itemData.m_name;
		ItemDiscription.text = itemData.m_desc;
	}

	public void SetText(string text)
	{
		// Null or empty text hides the label instead of showing it blank.
		if (string.IsNullOrEmpty (text)) {
			Text.gameObject.SetActive (false);
		} else {
			Text.gameObject.SetActive (true);
			Text.text = text;
		}
	}

	public void SetTextColor(Color color)
	{
		Text.faceColor = color;
	}
}
