/*
 * Detail panel for one recipe. It shows the product's weapon description, up to five material
 * slots with owned versus required counts, the forge time and a count selector. SetRecipe must run
 * before Show(true) or the arrow buttons are used, because SetForgeCount reads _recipeData.
 * Pressing forge hands the recipe and the chosen count to the callback given to SetRecipe.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class CL_ForgeRequest_ItemDetail : MonoBehaviour
{
	private CUI_AnimatorController _anim = null;
	private CUI_AnimatorController animController
	{
		get
		{
			if (_anim == null)
			{
				_anim = new CUI_AnimatorController(animator, 0, "Speed", "Play");
			}
			return _anim;
		}
	}
	[SerializeField]
	private Animator animator;

	public CUI_Button ForgeCountLeftBtn;
	public CUI_Button ForgeCountRightBtn;
	public Text ForgeCountText;

	public GameObject WeaponDiscriptionPrefab;
	public Transform WeaponDiscriptionTrs;

	CWeaponDiscription _weaponDiscription = null;

	[SerializeField]
	[HideInInspector]
	CWeaponDiscription WeaponDiscription
	{
		get
		{
			// The description is created from the prefab on first access and parented under
			// WeaponDiscriptionTrs; later calls reuse it.
			if (_weaponDiscription == null)
			{
				CWeaponDiscription cwp = GameObject.Instantiate(WeaponDiscriptionPrefab).GetComponent<CWeaponDiscription>();
				cwp.transform.parent = WeaponDiscriptionTrs;
				cwp.transform.Reset();

				_weaponDiscription = cwp;
			}

			return _weaponDiscription;
		}
	}


	public GameObject ItemViewPerfab;
	public List<GameObject> MaterialTrs;
	List<CItemView> ItemViews = new List<CItemView>();

	public TextMeshPro TimeNeed;

	public CUI_Button ForgeButton;

	Action<CRecipeData, int> _onForgeCallback;

	CRecipeData _recipeData;

	int _forgeCount = 1;

    public void Show(bool show, bool anim)
    {
        if (show)
        {
            // Showing always resets the count to 1 and redraws the materials.
            SetForgeCount(1);

            if (anim)
            {
                animController.Play(-1f);
            }
            else
            {
                animController.SetLocation(0f);
            }

        }
        else
        {
            if (anim)
            {
                animController.Play(1f);
            }
            else
            {
                animController.SetLocation(1f);
            }
        }
    }

	int ForgeCount
	{
		get
		{
			return _forgeCount;
		}
	}

	public void Start()
	{
		ForgeButton.OnPressed +=
			   (CUI_Button btn) =>
			   {
                   if (_onForgeCallback != null) _onForgeCallback(_recipeData, _forgeCount);                   
			   };

		ForgeCountLeftBtn.OnPressed +=
			   (CUI_Button btn) =>
			   {
				   SetForgeCount(ForgeCount - 1);
			   };
		ForgeCountRightBtn.OnPressed +=
			   (CUI_Button btn) =>
			   {
				   SetForgeCount(ForgeCount + 1);
			   };
	}

	void SetForgeCount(int forgeCount)
	{
		int maxForgeCount = 5;

		for(int i = forgeCount ; i > 1 ; i--)
        {
			if(CGlobalManager.Instance.PlayerInfo.Forge.ForgeRequestable(_recipeData ,forgeCount))
            {
				break;
            }
        }
		// The right arrow stays available only while one more than the requested count is still
		// requestable. Asking for 2 when 3 is requestable gives a maximum of 3; otherwise the
		// maximum is 2 and the arrow hides.
		if(CGlobalManager.Instance.PlayerInfo.Forge.ForgeRequestable(_recipeData, forgeCount+1))
        {
			maxForgeCount = forgeCount+1;
		}
        else
        {
			maxForgeCount = forgeCount;
		}
		



		_forgeCount = Mathf.Max( 1, forgeCount);


		// Slots are built once, up to five, one under each MaterialTrs entry, so MaterialTrs needs
		// at least five elements.
		for (int i = ItemViews.Count; i < 5; i++)
		{
			CItemView item = GameObject.Instantiate(ItemViewPerfab).GetComponent<CItemView>();
			item.transform.parent = MaterialTrs[i].transform;
			item.transform.Reset();


			ItemViews.Add(item);
		}

		// Recipes with more than five materials show only the first five.
		for (int i = 0; i < ItemViews.Count && i < _recipeData.m_material.Count; i++)
		{
			ItemViews[i].gameObject.SetActive(true);

			ItemViews[i].Set(_recipeData.m_material[i].Item);

			var inventoryItem = CGlobalManager.Instance.PlayerInfo.Inventroy.GetAItemByItemId(_recipeData.m_material[i].Item);
			int itemGotCount = 0;

			if(inventoryItem != null)
			{
				itemGotCount = inventoryItem.Quantity;
			}

			// The required amount scales with the count: owning 30 of a material that needs 25 per
			// forge, at count 2, shows 30/50 in red.
			ItemViews[i].SetText(itemGotCount + "/" + (_recipeData.m_material[i].Quantity * _forgeCount));

            if(itemGotCount < _recipeData.m_material[i].Quantity * _forgeCount)
            {
				ItemViews[i].SetTextColor(Color.red);
			}
            else
            {
				ItemViews[i].SetTextColor(Color.white);
			}



		}
		// Slots past the recipe's material count are hidden so entries from a previous recipe do
		// not show.
		for (int i = _recipeData.m_material.Count; i < ItemViews.Count; i++)
		{
			ItemViews[i].gameObject.SetActive(false);
		}




		TimeNeed.text = _recipeData.m_time;

		ForgeCountLeftBtn.gameObject.SetActive(true);
		ForgeCountRightBtn.gameObject.SetActive(true);
        
        if(_forgeCount <= 1)
        {
			ForgeCountLeftBtn.gameObject.SetActive(false);
		}

		if(_forgeCount >= maxForgeCount)
        {
			ForgeCountRightBtn.gameObject.SetActive(false);
		}


		ForgeCountText.text = _forgeCount.ToString();

	}


	public void SetRecipe(CRecipeData recipeData, Action<CRecipeData, int> onForgeCallback)
	{
		_onForgeCallback = onForgeCallback;

		_recipeData = recipeData;

		CB_ActionData ad = CDatabase.getActionData(recipeData.m_product);

		// Without action data the method returns after already replacing the recipe and callback,
		// so the description and counts from the previous recipe stay on screen.
		if (ad == null) return;

		WeaponDiscription.SetWeapon(ad);

		SetForgeCount(1);

	}

}
