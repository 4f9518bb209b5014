using UnityEngine;

public class CBUI_ActionCursor : MonoBehaviour {
	public SpriteRenderer sp;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// The icon comes from the action's description asset id.
	/// </summary>
	public void SetAction(CB_ActionContainer ac)
	{
		sp.sprite = CAssetLoader.GetAsset<Sprite>(ac.m_actionData.m_desc.m_iconAssetId);
	}

	public void SetScreenPos(Vector3 pos)
	{
		// Z is flattened to zero so the cursor stays on the canvas plane.
		pos.z = 0;
		transform.localPosition = pos;
	}

	public void Show(bool show)
	{
		gameObject.SetActive (show);
	}
}
