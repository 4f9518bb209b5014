/*
 * Shows the lobby detail page for one owned unit: its stats, full-body image, class shield, active
 * and passive skill text, and a 3D model. Go is the entry point. It reads UnitId and Animated from
 * the CSON parameters and calls SetUpUnit, which looks the unit up in the player's inventory and
 * the database and fills the widgets. Go then calls Show, which drives the page animator. The
 * class shield and the skill cost view are created from prefabs the first time they are used and
 * reused afterwards. The Show3D button switches between the image wrapper and the 3D wrapper, and
 * both SetUpUnit and Show reset the page to the image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using IxriTro.Discription.Standard;

public class CL_UnitDetailPage : CLobbyPageBase
{
    #region UI interface
    CUI_AnimatorController _anim;
    /// <summary>
    /// Creates the animator wrapper on first access, so the serialized animator must be assigned
    /// before Show first runs.
    /// </summary>
    CUI_AnimatorController animController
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
    #endregion

    #region Common
    [Title("Common")]
    [SerializeField]
    private GameObject SpotLight;
    [SerializeField]
    private CL_UnitDetail_3DController Unit3DController;
    [SerializeField]
    private CUI_Button Show3D;
    [SerializeField]
    private GameObject FullImageWrap;
    [SerializeField]
    private GameObject Unit3DWrap;

    private string _unitId;
    #endregion

    #region Unit - Stat
    [Title("Stat")]
    [SerializeField]
    private Text UnitName;
    [SerializeField]
    private Text UnitTitle;
    [SerializeField]
    private TextMeshProUGUI Lv;
    [SerializeField]
    private TextMeshProUGUI Hp;
    [SerializeField]
    private TextMeshProUGUI Str;
    [SerializeField]
    private TextMeshProUGUI Int;
    [SerializeField]
    private TextMeshProUGUI Def;
    [SerializeField]
    private TextMeshProUGUI Res;
    [SerializeField]
    private TextMeshProUGUI Siz;
    [SerializeField]
    private TextMeshProUGUI Mov;

    [SerializeField]
    private SpriteRenderer FullImageRenderer;

    [SerializeField]
    private GameObject ClassShieldPrefab;
    [SerializeField]
    private Transform ClassShieldTrs;
    private CClassShield _classShield;
    /// <summary>
    /// Instantiates the prefab on first access, parents it under ClassShieldTrs and resets its
    /// transform so it sits at that anchor. Later SetUpUnit calls reuse this same instance.
    /// </summary>
    CClassShield ClassShield
    {
        get
        {
            if (_classShield == null)
            {
                _classShield = GameObject.Instantiate(ClassShieldPrefab).GetComponent<CClassShield>();
                _classShield.transform.parent = this.ClassShieldTrs;
                _classShield.transform.Reset();
            }
            return _classShield;
        }
    }
    #endregion
    #region Skill
    [Title("Skill")]
    [SerializeField]
    private Text ActiveSkillName;
    [SerializeField]
    private Text ActiveSkillDesc;
    [SerializeField]
    private Text ActiveSkillCD;
    [SerializeField]
    private Text PassiveSkillName;
    [SerializeField]
    private Text PassiveSkillDesc;

    [SerializeField]
    private GameObject CostViewPrefab;
    [SerializeField]
    private Transform CostViewTrs;
    private CB_CostView _CostView;
    /// <summary>
    /// Created lazily under CostViewTrs like ClassShield, so switching units reuses one cost view
    /// instead of stacking copies.
    /// </summary>
    CB_CostView ActiveSkillCostView
    {
        get
        {
            if (_CostView == null)
            {
                _CostView = GameObject.Instantiate(CostViewPrefab).GetComponent<CB_CostView>();
                _CostView.transform.parent = this.CostViewTrs;
                _CostView.transform.Reset();
            }
            return _CostView;
        }
    }

    #endregion
    public const string URL = "UnitDetail";
    /// <summary>
    /// Filled from the navigation CSON by CSON.FromCSON in Go. UnitId is empty when the key is
    /// absent.
    /// </summary>
    public class URLParam
    {
        public bool Animated;
        public string UnitId = string.Empty;
    }

    void Start()
    {
        // Flips both wrappers, so exactly one stays visible as long as exactly one starts active,
        // which SetUpUnit and Show ensure.
        Show3D.OnPressed += (CUI_Button btn) =>
        {
            FullImageWrap.gameObject.SetActive(!FullImageWrap.activeSelf);
            Unit3DWrap.gameObject.SetActive(!Unit3DWrap.activeSelf);
        };
    }

    void Update()
    {
        // Every fifth frame, stretches the spotlight vertically on screens narrower than 16:9. At
        // 1440x1080 (aspect 1.333), 1.778 / 1.333 gives a Y scale of 1.333. At 2340x1080 (aspect
        // 2.167) the ratio is 0.82, which Max clamps to 1.
        if (Time.frameCount % 5 == 0)
            SpotLight.transform.localScale = new Vector3(1, Mathf.Max(1.0f, (16.0f / 9.0f) / ((float)Screen.width / (float)Screen.height)), 1);
    }

    public void SetUpUnit(string unitId)
    {
        _unitId = unitId;

        CPlayerInfo info = CGlobalManager.Instance.PlayerInfo;
        // The result is dereferenced with no check, so unitId must name a unit the player owns.
        CPlayerInfo.CUnitInventory.Unit unit = info.UnitInventory.GetUnitByUnitId(unitId);

        // The stats come from level-scaled data. uo is built only to read its skill list further
        // down.
        CB_UnitData unitData = CDatabase.getUnitDataWithLevel(unitId, unit.GetLevel());
        CB_UnitObject uo = new CB_UnitObject(unitData, null);
        Lv.text = unit.GetLevel() + "/" + unit.MaxLevel;
        UnitName.text = unitData.m_name;
        UnitTitle.text = unitData.m_title;
        Hp.text = unitData.m_hpMax.ToString();
        Str.text = unitData.m_physicalAttackPower.ToString();
        Int.text = unitData.m_magicalAttackPower.ToString();
        Def.text = unitData.m_physicalDefence.ToString();
        Res.text = unitData.m_magicalDefence.ToString();
        // Shows the diameter rounded up: a radius of 0.6 gives 1.2, which displays as 2.
        Siz.text = Mathf.Ceil(unitData.m_radius.unit * 2).ToString();
        Mov.text = unitData.m_moveDistance.unit.ToString();

        FullImageRenderer.sprite = null;
        FullImageRenderer.sprite = CAssetLoader.GetAsset<Sprite>(unitData.UnitAsset.FullImageAssetId);
        FullImageRenderer.transform.localPosition = unitData.UnitAsset.FullImageAssetPosition;
        FullImageRenderer.transform.localScale = unitData.UnitAsset.FullImageAssetScale;
        FullImageRenderer.transform.localEulerAngles = unitData.UnitAsset.FullImageAssetRotation;
        // Returns to the image view whatever the toggle state was for the previously shown unit.
        FullImageWrap.gameObject.SetActive(true);
        Unit3DWrap.gameObject.SetActive(false);

        // Only the first class entry is shown, so m_class must not be empty.
        ClassShield.Set(unitData.m_class[0]);
        ClassShield.SetRarityBoard(unitData.dbData.m_rarity);
        // Runs the coroutine on the lobby manager singleton rather than on this page, so the 3D
        // setup does not depend on this component being active.
        CSingleton<CLobbyManager>.Instance.StartCoroutine(Unit3DController.SetUp(unitData));

        #region Skill - Action
        // Only the first skill in the list is treated as the active skill. Channelled actions get
        // the Delay cost colour and other actions get Normal.
        if (uo.m_skill.Count > 0)
        {
            CB_ActionData action = CDatabase.getActionData(uo.m_skill[0].Actionid);
            ActiveSkillName.text = action.m_desc.m_name;
            ActiveSkillDesc.text = action.m_desc.m_desc;

            this.ActiveSkillCostView.SetActiveMode(true);
            this.ActiveSkillCostView.SetNumber(action.m_SP);

            if (action.m_bakedData.m_channel)
            {
                this.ActiveSkillCostView.SetType(CB_CostView.ColorType.Delay);
            }
            else
            {
                this.ActiveSkillCostView.SetType(CB_CostView.ColorType.Normal);
            }
            this.ActiveSkillCostView.gameObject.SetActive(true);
            ActiveSkillCD.text = uo.m_skill[0].FullCoolDown.ToString();
        }
        else
        {
            this.ActiveSkillCostView.gameObject.SetActive(false);
            ActiveSkillDesc.text = string.Empty;
            ActiveSkillName.text = CLocalizationManager.GetString(URL, "NoActiveSkill");
            // Shown in place of a cooldown when the unit has no active skill.
            ActiveSkillCD.text = "/";
            
        }

        // The passive text comes from the first Buff entry whose category is UNIT_PROPERTY. If the
        // key is missing or no entry matches, the "NoPassiveSkill" fallback below applies.
        if (unitData.m_param.ContainsKey("Buff"))
        {
            var cson = unitData.m_param.GetArray("Buff").Clone();
            
            for (int i = 0; i < cson.Count; i += 1)
            {
                CBuffDescData data = CActionReader.ReadBuffDescData(cson[i].Object);
                if (data.Category == CBuffDescData.CategoryType.UNIT_PROPERTY)
                {
                    PassiveSkillName.text = CLocalizationManager.GetString("BuffDesc", data.BuffDescId, "Name");
                    PassiveSkillDesc.text = CLocalizationManager.GetString("BuffDesc", data.BuffDescId, "Desc");
                    // Leaves SetUpUnit at once, so the fallback lines after the loop never
                    // overwrite the text that was just found.
                    return;
                }
            }
        }
        PassiveSkillName.text = CLocalizationManager.GetString(URL, "NoPassiveSkill");
        PassiveSkillDesc.text = string.Empty;
        #endregion
    }

    /// <summary>
    /// Does no work. All page content is filled in Go through SetUpUnit.
    /// </summary>
    public override IEnumerator SetUp()
    {
        yield break;
    }

    /// <summary>
    /// Showing pairs Play(-1) with location 0, and hiding pairs Play(1) with location 1. The
    /// non-animated branch jumps straight to those end locations. Hiding turns off the 3D wrapper
    /// but leaves FullImageWrap as it is.
    /// </summary>
    public override void Show(bool show, bool anim)
    {
        if (show)
        {
            FullImageWrap.gameObject.SetActive(true);
            Unit3DWrap.gameObject.SetActive(false);
            if (anim)
                animController.Play(-1f);
            else
                animController.SetLocation(0f);
        }
        else
        {
            Unit3DWrap.gameObject.SetActive(false);
            if (anim)
                animController.Play(1f);
            else
                animController.SetLocation(1f);
        }
    }

    /// <summary>
    /// Calls base.Go before parsing. The switch has only a default branch, so every URL sets up the
    /// unit and shows the page. UrlBrokenDown must return at least one segment.
    /// </summary>
    public override void Go(string parent, string url, CSON cson)
    {
        base.Go(parent, url, cson);
        URLParam param = CSON.FromCSON<URLParam>(cson);

        string[] types = CUI_URL.UrlBrokenDown(url);
        switch (types[0])
        {
            default:
                this.SetUpUnit(param.UnitId);
                Show(true, param.Animated);
                break;
        }
    }
}
