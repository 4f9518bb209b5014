/*
 * Draggable weapon card for the weapon select page: it shows a weapon view, a name and the
 * remaining count, and follows the pointer while pressed. A press opens the page's description and
 * marks this card as selected. A release, or a second touch, lets the page resolve the drop, hides
 * the description and tweens the card back.
 */
using UnityEngine;
using UnityEngine.UI;

public class CWeaponSelectPage_WeaponItem : MonoBehaviour {
    [SerializeField]
    private Transform Wrap;
    [SerializeField]
    private GameObject WeaponViewPerfab;

    [SerializeField]
    private Text WeaponName;
    [SerializeField]
    private Text WeaponCount;

    [HideInInspector]
    public CWeaponSelectPage WeaponSelectPage;

    private CB_ActionData _actionData;
    public CB_ActionData ActionData
    {
        get { return _actionData; }
    }

    private string _inv;
    public string InvId
    {
        get { return _inv; }
    }

    private int _index;
    public int Index
    {
        get { return _index; }
    }

    private bool isDown;

    [SerializeField, HideInInspector]
    private CB_WeaponView WeaponView = null;

    /// <summary>
    /// A count of zero or less hides the label; unlimited stock shows x∞ instead of the number.
    /// </summary>
    public void SetCount(int count, bool unlimited)
    {
        if(count>0)
        {
            if (!unlimited)
            {
                WeaponCount.text = "x" + count;
            }
            else
            {
                WeaponCount.text = "x∞";
            }
            WeaponCount.gameObject.SetActive(true);
        }
        else
            WeaponCount.gameObject.SetActive(false);
            
    }

    /// <summary>
    /// index is the card's slot on the page (0 to 17), which the page uses to place the description
    /// panel. The weapon view is created once under Wrap and refilled on later calls.
    /// </summary>
    public void Set(CB_UnitObject unit, CB_ActionData ad, string weaponInvId, int index)
    {
        _actionData = ad;
        _index = index;
        _inv = weaponInvId;
        if (WeaponView == null)
        {
            GameObject go = Instantiate(WeaponViewPerfab);
            WeaponView = go.GetComponent<CB_WeaponView>();
            WeaponView.transform.parent = Wrap;
            WeaponView.transform.localPosition = UnityEngine.Vector3.zero;
            WeaponView.transform.localScale = UnityEngine.Vector3.one;
            WeaponView.transform.localRotation = Quaternion.identity;
        }

        WeaponView.GeneralSet(ad, unit);

        WeaponView.SetDamageLocation(CB_WeaponView.EDamageLocation.Cover);

        WeaponName.text = ad.m_desc.m_name;
    }

    private void OnMouseDown()
    {
        WeaponSelectPage.ShowWeaponDiscription(this, _actionData);
        isDown = true;
        WeaponSelectPage.SetSelectingWeapon(this);
        // A held card shows at full scale; at rest it sits at 0.8.
        Wrap.transform.localScale = UnityEngine.Vector3.one;
    }

    private void OnMouseUp()
    {
        // Reported before hiding, so the page can still resolve a drop onto a deck slot.
        WeaponSelectPage.SetUnselectingWeapon(this);
        WeaponSelectPage.HideWeaponDiscription();
        isDown = false;
        Wrap.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        iTween.MoveTo(Wrap.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.5f));
    }
    /// <summary>
    /// Snaps back at once, unlike the tween used on release.
    /// </summary>
    public void UnSelected()
    {
        isDown = false;
        Wrap.transform.localPosition = Vector3.zero;
        Wrap.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
    }

    private void LateUpdate()
    {
        if (isDown)
        {
            // With at most one touch, Wrap follows the pointer in world space, 30 units lower in z
            // than the card; a second touch ends the drag as a release.
            if (Input.touchCount <= 1)
            {
                Vector3 tp = CSingleton <CBUI_Camera>.Instance.mainCamera.ScreenToWorldPoint(Input.mousePosition);
                tp.z = transform.position.z;
                tp.z -= 30;
                Wrap.transform.position = tp;
            }
            else
            {
                this.OnMouseUp();
            }
        }
    }
}
