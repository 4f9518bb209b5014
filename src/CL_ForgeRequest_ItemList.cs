/*
 * Lobby page that lists forgeable recipes in two sections, furnace recipes and blueprint recipes,
 * grouped under furnace-level headers and filtered by unit-class toggles. SetUp loads forge and
 * inventory data and then builds the list, and every filter toggle rebuilds it through
 * SetItemList. Tapping a tile calls SelectItem, which opens the detail panel with a forge
 * callback. That callback forges the chosen count, saves on any success, and refreshes the request
 * list. Show and Go drive the page animator, and hiding the page also hides the detail panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CL_ForgeRequest_ItemList : CLobbyPageBase
{
    private CUI_AnimatorController _anim;
    /// <summary>
    /// The controller is created on first use rather than in a field initializer, so it wraps the
    /// serialized animator after Unity has assigned it.
    /// </summary>
    private CUI_AnimatorController animController
    {
        get{
             if (_anim == null)
                _anim = new CUI_AnimatorController(animator, 0, "Speed", "Play");
            return _anim;
        }
    }
    [SerializeField]
    private Animator animator;
    public CL_ForgeRequest_ItemDetail ItemDetail;
    public CL_ForgeRequest_RequestList RequestList;

    public void Start()
    {
        // Every filter starts off. SetItemList treats "none on" as "all on", so the first build
        // shows every class. Each toggle flips only its own filter and rebuilds the list.
        for (int i = 0; i < Filter.Count; i++)
        {
            Filter[i].SetActive(false);
            Filter[i].SetList((f, filter) => {
                f.SetActive(!f.Active);
                SetItemList();
            });
        }
    }

    public override IEnumerator SetUp()
    {
        // Both loads must finish before SetItemList, because the blueprint branch checks inventory
        // for the blueprint item.
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.Forge.Load());
        yield return CSingleton<CLobbyManager>.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.Inventroy.Load());
        SetItemList();
    }

    public void SetItemList()
    {
        List<string> filterActives = new List<string>();
        for (int i = 0; i < Filter.Count; i++)
        {
            if (Filter[i].Active)
            {
                filterActives.Add(Filter[i].Filter);
            }
        }
        // An empty selection means no filtering. For example, with filters A, B and C all off, all
        // three strings are used, so every recipe whose product has any of those classes passes.
        if (filterActives.Count == 0)
        {
            for (int i = 0; i < Filter.Count; i++)
            {
                filterActives.Add(Filter[i].Filter);
            }
        }
        List<CRecipeData> recipes = CB_Database_Recipe.Get().AllRows;
        List<CRecipeData> FurnaceRecipes = new List<CRecipeData>();
        List<CRecipeData> BlueprintRecipes = new List<CRecipeData>();

        for (int i = 0; i < recipes.Count; i++)
        {
            // Recipes whose product has no action data are dropped, because the class check below
            // needs the action's unit classes.
            var action = CDatabase.getActionData(recipes[i].m_product);
            if (action == null)
                continue;
            var bFilter = false;
            // A recipe passes if its product's unit-class list contains at least one active filter
            // string.
            for (int j = 0; j < filterActives.Count; j++)
            {
                List<string> action_unitClass = new List<string>(action.m_desc.m_unitClass);
                if (action_unitClass.Contains(filterActives[j]))
                {
                    bFilter = true;
                    break;
                }
            }

            if (!bFilter)
                continue;

            // Furnace recipes are always listed. Blueprint recipes are listed only while the
            // player owns the matching blueprint item. Any other type is not shown.
            if (recipes[i].m_type == "Furnace")
            {
                FurnaceRecipes.Add(recipes[i]);
            }
            else if (recipes[i].m_type == "Blueprint")
            {
                if (CGlobalManager.Instance.PlayerInfo.Inventroy.ItemExist(recipes[i].m_blueprintId))
                {
                    BlueprintRecipes.Add(recipes[i]);
                }
            }
        }
        SetList(FurnaceItem, FurnaceLevel, FurnaceRecipes);
        SetList(BluePrintItem, BluePrintLevel, BlueprintRecipes);
    }

    /// <summary>
    /// Needs at least one template tile and one template header in each list, since clones are made
    /// from element 0. The item pool only grows. Tiles past recipes.Count stay pooled but hidden.
    /// </summary>
    void SetList(List<CL_ForgeRequest_ItemListItem> listItems, List<CL_ForgeRequest_ItemListItem_ForgeLevel> listIevel, List<CRecipeData> recipes)
    {
        for (int i = listItems.Count; i < recipes.Count; i++)
        {
            var clone = GameObject.Instantiate(listItems[0].gameObject).GetComponent<CL_ForgeRequest_ItemListItem>();
            clone.transform.SetParent(listItems[0].transform.parent, false);
            clone.transform.Reset();
            listItems.Add(clone);
        }
        for (int i = 0; i < recipes.Count; i++)
        {
            listItems[i].gameObject.SetActive(true);
        }
        for (int i = recipes.Count; i < listItems.Count; i++)
        {
            listItems[i].gameObject.SetActive(false);
        }

        // Groups the recipes by furnace level. maxLevel starts at 1, so level 1 always gets a
        // header even when no recipe uses it.
        Dictionary<int, List<CRecipeData>> levels = new Dictionary<int, List<CRecipeData>>();
        int maxLevel = 1;
        for (int i = 0; i < recipes.Count; i++)
        {
            if (!levels.ContainsKey(recipes[i].m_furnaceLevel))
            {
                levels[recipes[i].m_furnaceLevel] = new List<CRecipeData>();
                var tmp = levels[recipes[i].m_furnaceLevel];
                if (recipes[i].m_furnaceLevel > maxLevel)
                {
                    maxLevel = recipes[i].m_furnaceLevel;
                }
            }
            levels[recipes[i].m_furnaceLevel].Add(recipes[i]);
        }

        // Adds headers until there is one per level. For example, with 1 existing header and
        // maxLevel 3, i runs 2 and 3, and the count becomes 3.
        for (int i = listIevel.Count + 1; i <= maxLevel; i++)
        {
            var clone = GameObject.Instantiate(listIevel[0].gameObject).GetComponent<CL_ForgeRequest_ItemListItem_ForgeLevel>();
            clone.transform.SetParent(listIevel[0].transform.parent, false);
            clone.transform.Reset();
            listIevel.Add(clone);
        }

        int index = 0;
        float height = 0;
        // Each level's header sits at the running height below header 0. Its tiles are laid out
        // five per row, 115 apart horizontally and 160 apart vertically. Height moves down only
        // for levels that have recipes: 80 for the header plus 160 per row. For example, 7 recipes
        // make (7-1)/5+1 = 2 rows, so height goes 0 → -400.
        for (int i = 1; i <= maxLevel; i++)
        {
            listIevel[i - 1].transform.localPosition = listIevel[0].transform.localPosition + new Vector3(0, height, 0);
            listIevel[i - 1].SetLevel(i);
            if (levels.ContainsKey(i))
            {
                List<CRecipeData> items = levels[i];
                // index is the first tile not yet used, so tiles are filled level by level in the
                // order the recipes appear.
                for (int j = index; j < index + items.Count; j++)
                {
                    listItems[j].transform.localPosition = listItems[0].transform.localPosition + new Vector3(115 * ((j - index) % 5), -160 * ((j - index) / 5) + height, 0);
                    listItems[j].SetUp(this, items[j - index]);
                }
                height += -80;
                height += -160 * ((items.Count - 1) / 5 + 1);
                index += items.Count;
            }
        }
        // Adds a bottom margin, then sizes the content rect to the total height. Continuing the
        // example, -400 - 80 gives a sizeDelta.y of 480.
        height += -80;
        var transform = listItems[0].transform.parent.GetComponent<RectTransform>();
        var size = transform.sizeDelta;
        size.y = -height;
        transform.sizeDelta = size;
    }

    /// <summary>
    /// A forge whose result is null counts as a failure. Only the first failure shows a message:
    /// "furnace level too low" if the player's level is under the recipe's, otherwise "not enough
    /// material". For example, with count 3 and only the third failing, one message appears, data
    /// is saved, and the page does not go back.
    /// </summary>
    public void SelectItem(CRecipeData Recipe)
    {
        ItemDetail.SetRecipe(Recipe, (re, count) =>
        {
            int fail = 0;
            for (int i = 0; i < count; i++)
            {
                var result = CGlobalManager.Instance.PlayerInfo.Forge.Forge(Recipe);
                if (result != null) continue;
                if (fail <= 0) {
                    if (CGlobalManager.Instance.PlayerInfo.Forge.ForgeLevel() < Recipe.m_furnaceLevel)
                    {
                        CGlobalManager.Instance.UIUtility.MessageBoxOk(CLocalizationManager.GetString(new string[] { "Forge", "FurnaceLevelNotEnough" }));
                    }
                    else 
                    {
                        CGlobalManager.Instance.UIUtility.MessageBoxOk(CLocalizationManager.GetString(new string[] { "Forge", "MaterialNotEnough" }));
                    }
                }
                fail++;
            }
            // Saves only when at least one forge succeeded. The page navigates back only when none
            // failed. The request list is refreshed in every case.
            if (count != fail)
            {
                CSingleton<CLobbyManager>.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.Forge.Save());
                CSingleton<CLobbyManager>.Instance.StartCoroutine(CGlobalManager.Instance.PlayerInfo.Inventroy.Save());
            }
            if (fail <= 0) 
            {
                CSingleton<CLobbyManager>.Instance.UrlBack();
            }
            RequestList.SetRequestList();
        });
        ItemDetail.Show(true, true);
    }

    /// <summary>
    /// Re-applies data on every pooled tile, hidden ones included. Tiles that never received a
    /// recipe return early in ReSetUp.
    /// </summary>
    public void ResetAllItems()
    {
        for (int i = 0; i < FurnaceItem.Count; i++)
        {
            FurnaceItem[i].ReSetUp();
        }
        for (int i = 0; i < BluePrintItem.Count; i++)
        {
            BluePrintItem[i].ReSetUp();
        }
    }

    /// <summary>
    /// Playing at -1 or setting location 0 shows the page. Playing at 1 or setting location 1 hides
    /// it.
    /// </summary>
    public override void Show(bool show, bool anim)
    {
        if (show)
            if (anim)
                animController.Play(-1);
            else
                animController.SetLocation(0);
        else
        {
            ItemDetail.Show(show, anim);
            if (anim)
                animController.Play(1);
            else
                animController.SetLocation(1);
        }
    }

    [Serializable]
    public class URLParam
    {
        public bool Animated;
    }
    public const string URL = "ForgeItemList";
    /// <summary>
    /// After the base navigation, reads the Animated flag from the CSON parameters. It then sets
    /// the camera to the forge list page, shows this page and hides the detail panel with the same
    /// animation flag.
    /// </summary>
    public override void Go(string parent, string url, CSON cson)
    {
        base.Go(parent, url, cson);
        URLParam param = CSON.FromCSON<URLParam>(cson);

        var split = CUI_URL.UrlBrokenDown(url);
        string urlPage = split[0];

        CSingleton<CL_WeaponStoreCameraControl>.Instance.CurrentPage = CL_WeaponStoreCameraControl.EPageName.ForgeList;

        Show(true, param.Animated);
        ItemDetail.Show(false, param.Animated);
    }

    /// <summary>
    /// Element 0 of each of these lists is the template that SetList clones. More elements are
    /// appended at runtime.
    /// </summary>
    [SerializeField]
    [Sirenix.OdinInspector.Title("Furnace",null,Sirenix.OdinInspector.TitleAlignments.Left,true,true)]
    private List<CL_ForgeRequest_ItemListItem> FurnaceItem = new List<CL_ForgeRequest_ItemListItem>();
    [SerializeField]
    private List<CL_ForgeRequest_ItemListItem_ForgeLevel> FurnaceLevel = new List<CL_ForgeRequest_ItemListItem_ForgeLevel>();
    [SerializeField]
    [Sirenix.OdinInspector.Title("Blurprint",null,Sirenix.OdinInspector.TitleAlignments.Left,true,true)]
    private List<CL_ForgeRequest_ItemListItem> BluePrintItem = new List<CL_ForgeRequest_ItemListItem>();
    [SerializeField]
    private List<CL_ForgeRequest_ItemListItem_ForgeLevel> BluePrintLevel = new List<CL_ForgeRequest_ItemListItem_ForgeLevel>();
    /// <summary>
    /// One toggle per unit class. Its Filter string is compared against the product action's unit
    /// classes.
    /// </summary>
    [SerializeField]
    [Sirenix.OdinInspector.TitleAttribute("Filter",null,Sirenix.OdinInspector.TitleAlignments.Left,true,true)]
    private List<CL_ForgeRequest_ItemList_FilterItem> Filter = new List<CL_ForgeRequest_ItemList_FilterItem>();
}
