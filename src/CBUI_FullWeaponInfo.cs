/*
 * Weapon info popup. SetWeapon records visibility, toggles the object and, when showing, moves the
 * description to the bottom anchor and fills it. While the popup is shown and action node
 * selection is active, Update calls SetWeapon to hide it if the player setting is off. It then
 * places the description on the left anchor when the mouse is more than 50 pixels right of screen
 * centre, and on the right anchor otherwise.
 */
using UnityEngine;

public class CBUI_FullWeaponInfo : MonoBehaviour
{
	public Transform WeaponDiscriptionTrs;

	public GameObject WeaponDiscriptionPrefab;

	private CWeaponDiscription _WeaponDiscription;

	public Transform LeftPos;

	public Transform RightPos;

	public Transform ButtomPos;

	private bool showed;

	/// <summary>
	/// The description is instantiated from the prefab on first access, with its local transform
	/// reset.
	/// </summary>
	public CWeaponDiscription WeaponDiscription
	{
		get
		{
			if ((Object)_WeaponDiscription == (Object)null)
			{
				_WeaponDiscription = Object.Instantiate(WeaponDiscriptionPrefab).GetComponent<CWeaponDiscription>();
				_WeaponDiscription.transform.SetParent(WeaponDiscriptionTrs, false);
				_WeaponDiscription.transform.localPosition = Vector3.zero;
				_WeaponDiscription.transform.localScale = Vector3.one;
				_WeaponDiscription.transform.localRotation = Quaternion.identity;
			}
			return _WeaponDiscription;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (showed && CSingleton<CBUI_ActionSelection>.Instance.InNodeSelection)
		{
			if (!CPlayerSetting.GameSetting.ShowWeaponInfoInControl)
			{
				SetWeapon(false, null);
			}
			if (Input.mousePosition.x > (float)(Screen.width / 2 + 50))
			{
				WeaponDiscriptionTrs.localPosition = LeftPos.localPosition;
			}
			else if (Input.mousePosition.x < (float)(Screen.width / 2 - 50))
			{
				WeaponDiscriptionTrs.localPosition = RightPos.localPosition;
			}
			else
			{
				WeaponDiscriptionTrs.localPosition = RightPos.localPosition;
			}
		}
	}

	public void SetWeapon(bool show, CB_ActionData ad)
	{
		showed = show;
		base.gameObject.SetActive(show);
		if (show)
		{
			WeaponDiscriptionTrs.position = ButtomPos.position;
			WeaponDiscription.SetWeapon(ad);
		}
	}
}
