/*
 * One forge request slot. SetUp shows either the "add request" page or the progress page with the
 * weapon preview, name and a "first forge" marker. While a request is set, LateUpdate recomputes
 * progress from its start time and required duration every third frame. It switches between the
 * running view, with a countdown and growing bar, and the finished view with the redeem button. It
 * also hides the whole slot when it scrolls outside a vertical band.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class CL_ForgeRequest_RequestListItem : MonoBehaviour
{
    /// <summary>
    /// Indexes into PageContents, which must contain at least two pages.
    /// </summary>
    private const int PAGE_ADD_REQUEST = 0;
    private const int PAGE_PROGRESS = 1;
    [SerializeField]
    private GameObject Wrap;
    [SerializeField]
    private GameObject[] PageContents;
    [SerializeField]
    private float minY;
    [SerializeField]
    private float maxY;
    [SerializeField]
    [Sirenix.OdinInspector.Title("Add Request", null, Sirenix.OdinInspector.TitleAlignments.Left, true, true)]
    Button AddForgeRequest;
    [SerializeField]
    [Sirenix.OdinInspector.Title("Progress", null, Sirenix.OdinInspector.TitleAlignments.Left, true, true)]
    GameObject ProgressPage;
    [SerializeField]
    GameObject FinishPage;
    [SerializeField]
    Button RedeemBtn;
    [SerializeField]
    Text WeaponName;
    [SerializeField]
    Text ForgeType;
    [SerializeField]
    TextMeshProUGUI TimeLeft;
    [SerializeField]
    RectTransform TimeBar;
    [SerializeField]
    GameObject WeaponViewPerfab;
    [SerializeField]
    Transform WeaponViewTrs;
    [SerializeField]
    Text ForgeExp;
    /// <summary>
    /// Stays -1 until SetUp assigns the slot's position in the list.
    /// </summary>
    int _index = -1;
    public int Index
    {
        get
        {
            return _index;
        }
    }
    CB_WeaponView _weaponView;
    CB_WeaponView WeaponView
    {
        get
        {
            if (_weaponView == null)
            {
                _weaponView = GameObject.Instantiate(WeaponViewPerfab).GetComponent<CB_WeaponView>();
                _weaponView.transform.parent = WeaponViewTrs;
                _weaponView.transform.Reset();
                var helper = _weaponView.GetComponent<CUI_SpriteMaskHelper>();
                helper.SetSpriteMaskInteraction(SpriteMaskInteraction.VisibleInsideMask);
            }
            return _weaponView;
        }
    }

    CL_ForgeRequest_RequestList _RequestListUI;
    CPlayerInfo.CForge.ForgeRequest _forgeRequest;
    /// <summary>
    /// Both buttons forward this slot to the owning list, which SetUp must have assigned before any
    /// click.
    /// </summary>
    public void Start()
    {
        AddForgeRequest.onClick.AddListener(() =>
        {
            _RequestListUI.AddForgeRequest(this);
        });
        RedeemBtn.onClick.AddListener(() =>
        {
            _RequestListUI.RedeemForgeRequest(this);
        });
    }
    public void LateUpdate()
    {
        if (_forgeRequest != null)
        {
            // Progress is recomputed only every third frame.
            if (Time.frameCount % 3 == 0)
            {
                // Progress is the fraction of required time elapsed, clamped to 0..1. For example,
                // 30 minutes into a 60-minute request gives 0.5.
                float t = (float)(DateTime.Now - _forgeRequest.TimeStart).Ticks / _forgeRequest.TimeNeed.Ticks;
                t = Mathf.Clamp01(t);

                if (t == 1)
                {
                    ProgressPage.gameObject.SetActive(false);
                    FinishPage.gameObject.SetActive(true);
                }
                else
                {
                    ProgressPage.gameObject.SetActive(true);
                    FinishPage.gameObject.SetActive(false);

                    // This value is negative while the request is running: elapsed time minus
                    // required time. The absolute values of its components give the remaining
                    // time. For example, -30 minutes displays as 00:30:00.
                    long ticksLeft = DateTime.Now.Ticks - _forgeRequest.TimeStart.Ticks - _forgeRequest.TimeNeed.Ticks;
                    var timeLeft = TimeSpan.FromTicks(ticksLeft);
                    TimeLeft.text = string.Format("{0:00}:{1:00}:{2:00}",Mathf.Abs(timeLeft.Hours), Mathf.Abs(timeLeft.Minutes), Mathf.Abs(timeLeft.Seconds));
                    setTimeBar(t);
                }
            }
        }
        // The slot is visible only when its combined y (parent plus own) lies between maxY and
        // minY inclusive.
        if (transform.parent.localPosition.y + transform.localPosition.y < maxY)
        {
            Wrap.SetActive(false);
        }
        else if (transform.parent.localPosition.y + transform.localPosition.y > minY)
        {
            Wrap.SetActive(false);
        }
        else
        {
            Wrap.SetActive(true);
        }
    }
    /// <summary>
    /// As t goes from 0 to 1, the bar widens from 18 to 390 and its x moves from -186 to 0. For
    /// example, t = 0.5 gives width 204 at x -93.
    /// </summary>
    void setTimeBar(float t)
    {
        TimeBar.sizeDelta = Vector2.Lerp(new Vector2(18, 14), new Vector2(390, 14), t);
        TimeBar.localPosition = Vector3.Lerp(new Vector3(-186, 0, 0), new Vector3(0, 0, 0), t);
    }

    public CPlayerInfo.CForge.ForgeRequest ForgeRequest
    {
        get
        {
            return _forgeRequest;
        }
    }

    /// <summary>
    /// Every page is hidden first, so only the page chosen below is visible. The progress and
    /// finish sub-pages are switched later in LateUpdate.
    /// </summary>
    public void SetUp(int index, CL_ForgeRequest_RequestList RequestListUI, CPlayerInfo.CForge.ForgeRequest forgeRequest)
    {
        _index = index;
        _RequestListUI = RequestListUI;
        _forgeRequest = forgeRequest;
        foreach (var o in PageContents)
        {
            o.SetActive(false);
        }

        if (forgeRequest != null)
        {
            var recipe = CDatabase.getRecipe(forgeRequest.RecipeId);
            var action = CDatabase.getActionData(recipe.m_product);
            WeaponView.GeneralSet(action);
            WeaponName.text = action.m_desc.m_name;
            PageContents[PAGE_PROGRESS].SetActive(true);
            // The experience marker shows only for recipes that do not yet appear in the forge
            // history.
            if (!CGlobalManager.Instance.PlayerInfo.Forge.RecipeHistoryExist(forgeRequest.RecipeId))
            {
                ForgeExp.gameObject.SetActive(true);
            }
            else
            {
                ForgeExp.gameObject.SetActive(false);
            }
        }
        else
        {
            PageContents[PAGE_ADD_REQUEST].SetActive(true);
        }
    }
}
