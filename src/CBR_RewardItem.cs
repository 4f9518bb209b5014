/*
 * Shows one reward slot in the result grid. SetUp stores the count, sets the item view and shows
 * the star marker only for "_Item_Bar_Magic001". Each LateUpdate hides the count text while the
 * slot's y, plus its parent's y, lies outside minY to maxY.
 */
using UnityEngine;

public class CBR_RewardItem : MonoBehaviour 
{
    public GameObject Star;
    #region Manager
    public GameObject ItemViewPerfab;
    public Transform ItemViewTrs;
    [SerializeField, HideInInspector]
    private CItemView _itemView;

    public float minY, maxY;

    /// <summary>
    /// Creates the view from the prefab on first access, under ItemViewTrs, visible only inside a
    /// sprite mask; later calls reuse it.
    /// </summary>
    public CItemView ItemView {
        get {
            if (_itemView == null)
            {

                _itemView = GameObject.Instantiate(ItemViewPerfab).GetComponent<CItemView>();
                _itemView.transform.parent = ItemViewTrs;
                _itemView.transform.Reset();
                _itemView.GetComponent<CUI_SpriteMaskHelper>().SetSpriteMaskInteraction(SpriteMaskInteraction.VisibleInsideMask);
            }

            return _itemView;
        }
    }
    #endregion

    int _count;

    public void LateUpdate()
    {
        // Example: a parent y of -200 and a local y of -110 give -310; with minY at -300 the text
        // is blanked.
        if(transform.parent.localPosition.y + transform.localPosition.y < minY)
        {
            ItemView.SetText(string.Empty);
        }
        else if(transform.parent.localPosition.y + transform.localPosition.y > maxY)
        {
            ItemView.SetText(string.Empty);
        }
        else
        {
            ItemView.SetText(_count.ToString());
        }
    }

    public void SetUp( string itemId, int count)
    {
        _count = count;
        ItemView.Set(itemId);
        ItemView.SetText(count.ToString());
        Star.gameObject.SetActive(itemId == "_Item_Bar_Magic001");
    }
}
