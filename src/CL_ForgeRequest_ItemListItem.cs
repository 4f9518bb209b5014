/*
 * Shows one recipe tile in the forge list: a weapon preview, how many of that weapon the player
 * owns, a lock state when the furnace level is too low, and a pulsing "new" badge for recipes
 * never forged. SetUp stores the owning list and the recipe, and the button sends that recipe to
 * the list's SelectItem, so SetUp must run before the tile is clicked. LateUpdate hides the
 * preview when the tile moves outside a vertical band.
 */
using UnityEngine;
using UnityEngine.UI;

public class CL_ForgeRequest_ItemListItem : MonoBehaviour
{
    public Button button;
    public Text WeaponCount;
    public GameObject WeaponViewPerfab;
    public Transform WeaponViewTrs;
    [SerializeField]
    [HideInInspector]
    CB_WeaponView _WeaponView;
    /// <summary>
    /// Creates the preview on first access under WeaponViewTrs and makes its sprites render only
    /// inside a sprite mask.
    /// </summary>
    public CB_WeaponView WeaponView
    {
        get
        {
            if (_WeaponView == null)
            {
                _WeaponView = GameObject.Instantiate(WeaponViewPerfab).GetComponent<CB_WeaponView>();
                _WeaponView.transform.parent = WeaponViewTrs;
                _WeaponView.transform.Reset();
                var helper = _WeaponView.GetComponent<CUI_SpriteMaskHelper>();
                helper.SetSpriteMaskInteraction(SpriteMaskInteraction.VisibleInsideMask);
            }
            return _WeaponView;
        }
    }
    public GameObject New;
    public float yUpLimit = 100;
    public float yDownLimit = -100;
    CRecipeData _recipe;

    CL_ForgeRequest_ItemList _itemlist;

    public void Start()
    {
        button.onClick.AddListener(() =>
        {
            _itemlist.SelectItem(_recipe);
        });
    }

    public void LateUpdate()
    {
        // The tile's y is its parent's local y plus its own. For example, 80 + 40 = 120, which is
        // above yUpLimit 100, so the preview is hidden.
        if ((transform.parent.localPosition + transform.localPosition).y > yUpLimit)
        {
            WeaponViewTrs.gameObject.SetActive(false);
        }
        else if ((transform.parent.localPosition + transform.localPosition).y < yDownLimit)
        {
            WeaponViewTrs.gameObject.SetActive(false);
        }
        else
        {
            if (!WeaponViewTrs.gameObject.activeSelf)
                WeaponViewTrs.gameObject.SetActive(true);
        }

        if (New.activeSelf)
        {
            // The pulse repeats every 0.5 s. At t = 0.25 it reaches sin(π/2) = 1, which gives
            // scale 1.0. At the cycle edges the scale is 0.9.
            float t = (Time.timeSinceLevelLoad % 0.5f) / 0.5f;
            t = 0.9f + 0.1f*Mathf.Abs(Mathf.Sin(t * Mathf.PI));
            New.transform.localScale = new Vector3(t, t, 1);
        }


    }
    public void SetUp(CL_ForgeRequest_ItemList itemlist, CRecipeData Recipe)
    {
        _recipe = Recipe;
        _itemlist = itemlist;
        ReSetUp();
    }
    public void ReSetUp()
    {
        // Tiles without a recipe keep whatever they last showed.
        if (_recipe == null)
            return;
        var action = CDatabase.getActionData(_recipe.m_product);
        if (action != null)
        {
            WeaponView.GeneralSet(action);

            // The count is the number of owned weapons whose action id matches the recipe's
            // product.
            WeaponCount.text = "x" + CGlobalManager.Instance.PlayerInfo.WeaponInventory.GetWeaponByActionId(action.m_desc.m_id).Length;

            // When the recipe is locked by furnace level, the preview is dimmed through inactive
            // mode and the "new" badge is suppressed. When it is unlocked, the badge shows until
            // the recipe appears in the forge history.
            if (CGlobalManager.Instance.PlayerInfo.Forge.ForgeLevel() < _recipe.m_furnaceLevel)
            {
                WeaponView.SetActiveMode(false);
                New.gameObject.SetActive(false);
            }
            else
            {
                WeaponView.SetActiveMode(true);
                if (!CGlobalManager.Instance.PlayerInfo.Forge.RecipeHistoryExist(_recipe.m_id))
                {
                    New.gameObject.SetActive(true);
                }
                else 
                {
                    New.gameObject.SetActive(false);
                }
            }
        }
    }
}
