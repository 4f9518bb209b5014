/*
 * Shows the controlled unit's large portrait, class shield and first skill as a card with a
 * cooldown bar, in a panel that slides open and shut. SetChar stores the unit id and calls
 * ResetSkillCard, which looks the unit up again by that id and puts the card into a cooling or
 * ready state. The skillReady flag set there then decides whether SetChar animates the card in and
 * whether showCardInAction may lower it. Both buttons read the same stored id when pressed, so
 * they act on the unit SetChar last received.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class CBUI_BigThumbInfo : CSingleton<CBUI_BigThumbInfo>
{
    public SpriteRenderer BigThumb;
    public Animator anim;
    private CUI_AnimatorController animatorController;
    public CBUI_Card SkillCard;
    public CBUI_Card.CCardRegion CardRegion;

    public CUI_Button UnitDetailBtn;
    public CUI_Button SkillPreviewBtn;

    /// <summary>
    ///   生成 - 冷却
    /// </summary>
    [Title("CoolDown", horizontalLine: true)]
    public SpriteRenderer CDBar;
    public Text CD;

    /// <summary>
    /// 职业展示
    /// </summary>
    [Title("Class", horizontalLine: true)]
    public GameObject ClassShieldPerfab;
    public Transform ClassShieldTrs;
    private CClassShield _classShield;
    /// <summary>
    /// Built on first use: the prefab is instantiated and parented with worldPositionStays false so
    /// it keeps its local layout under ClassShieldTrs, and later reads return the same instance;
    /// UnitThumbView below follows the same pattern.
    /// </summary>
    private CClassShield ClassShield
    {
        get
        {
            if (_classShield == null)
            {
                _classShield = Instantiate(ClassShieldPerfab).GetComponent<CClassShield>();
                _classShield.transform.SetParent(ClassShieldTrs, false);

                _classShield.transform.Reset();
            }
            return _classShield;
        }
    }

    public GameObject UnitThumbPerfab;
    public Transform UnitThumbTrs;
    private CUnitThumbView _unitThumbView;
    private CUnitThumbView UnitThumbView
    {
        get
        {
            if (_unitThumbView == null)
            {
                _unitThumbView = Instantiate(UnitThumbPerfab).GetComponent<CUnitThumbView>();
                _unitThumbView.transform.SetParent(UnitThumbTrs, false);
                _unitThumbView.transform.Reset();
            }
            return _unitThumbView;
        }
    }

    /// <summary>
    /// A new animator controller is made on every enable and the panel is snapped hidden without
    /// animation, so it opens only when Show(true, ...) is called.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        animatorController = new CUI_AnimatorController(anim, 0, "Speed", "Open");
        Show(false, false);
    }

    bool skillReady;
    /// <summary>
    /// -1 until SetChar runs; every handler below checks the looked-up unit for null before using
    /// it.
    /// </summary>
    int unitId = -1;
    void Start()
    {
        UnitDetailBtn.OnPressed += (CUI_Button btn) =>
        {
            CB_UnitObject unitObj = CB_Manager.Instance.WorldData.GetUnitObject(unitId);
            if (unitObj != null)
            {
                CBUI_Manager.Instance.ShowUnitInfo(true,unitObj);
            }
        };
        // Holding the preview button raises the skill card to local zero and shows the weapon info
        // for the unit's first skill; releasing drops it back to y -160. Stopping any running
        // tween first keeps two moves from fighting over the card.
        SkillPreviewBtn.OnDown += (CUI_Button btn) => 
        {
            iTween.Stop(SkillCard.gameObject);
            iTween.MoveTo(SkillCard.gameObject, iTween.Hash("position", Vector3.zero, "time", 0.5f, "isLocal", true));
            
            CB_UnitObject unitObj = CB_Manager.Instance.WorldData.GetUnitObject(unitId);
            if(unitObj != null && unitObj.m_skill.Count > 0)
            {
                CB_ActionData ad = CDatabase.getActionData(unitObj.m_skill[0].Actionid);
                CBUI_Manager.Instance.ShowWeaponInfo(true, ad);
            }
            SkillCard.ShowWeaponCost(true);
        };
        SkillPreviewBtn.OnUp += (CUI_Button btn) =>
        {
            iTween.Stop(SkillCard.gameObject);
            iTween.MoveTo(SkillCard.gameObject, iTween.Hash("position", new Vector3(0,-160,0), "time", 0.5f, "isLocal", true));
            CBUI_Manager.Instance.ShowWeaponInfo(false, null);
            SkillCard.ShowWeaponCost(false);
        };
    }

    public void SetChar(CB_UnitObject unit, CB_TurnData turnData)
    {
        unitId = unit.m_id;

        ClassShield.Set(unit.unitData.m_class[0]);

        BigThumb.sprite = unit.unitData.UnitAsset.LargeThumb;
        
        ResetSkillCard(true);

        // ResetSkillCard leaves a ready card where it is, so here it is placed at -160 and tweened
        // up after 0.2 s, ignoring time scale so the entrance plays even when the game is slowed.
        if(skillReady)
        {
            SkillCard.transform.localPosition = new Vector3(0, -160, 0);
            iTween.MoveTo(SkillCard.gameObject, iTween.Hash("position", Vector3.zero, "time", 0.5f, "isLocal", true, "delay", 0.2f,"ignoretimescale",true));
        }
        
        
    }

    public void ResetSkillCard(bool resetCard)
    {
        CB_UnitObject unit = CB_Manager.Instance.WorldData.GetUnitObject(unitId);
        
        skillReady = false;
        
        if (unit != null && unit.m_skill.Count > 0)
        {
            // l is the share of the cooldown already elapsed. Example: FullCoolDown 4 and CoolDown
            // 1 give l = 0.75, so the bar sits at x 65.625, is 137.5 wide (7 + 174 × 0.75) and the
            // text reads "3/4"; at CoolDown 0 the bar is full at x 87.5 and 181 wide.
            float l = 1 - (float)unit.m_skill[0].CoolDown / (float)unit.m_skill[0].FullCoolDown;

            CDBar.transform.localPosition = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(87.5f, 0, 0), l);
            CDBar.size = Vector2.Lerp(new Vector2(7, 15), new Vector2(181, 15), l);
            CD.text = (unit.m_skill[0].FullCoolDown - unit.m_skill[0].CoolDown) + "/" + unit.m_skill[0].FullCoolDown;
            CD.gameObject.SetActive(true);
            CDBar.gameObject.SetActive(true);
                        
            CB_ActionContainer actionContainer = new CB_ActionContainer();
            actionContainer.m_actionData = CDatabase.getActionData(unit.m_skill[0].Actionid);

            // The card is rebuilt only when it shows a different action id or the caller forces
            // it; the card's current action data is read first, so SkillCard must already hold a
            // container with action data.
            if (SkillCard.actionContainer.m_actionData.m_desc.m_id != unit.m_skill[0].Actionid || resetCard)
            {
                SkillCard.ReSetUp(unit, actionContainer);
            }

            // Still cooling: the card is parked at -160, switched OFF and unlit, and the preview
            // button appears so it can be peeked at. A ready skill hides the button, lights the
            // card and sets skillReady.
            if(unit.m_skill[0].CoolDown != 0)
            {
                iTween.Stop(SkillCard.gameObject);
                SkillCard.transform.localPosition = new Vector3(0, -160, 0);
                SkillCard.m_Mode = CBUI_Card.EMode.OFF;
                SkillCard.SetHighLight(false);
                SkillCard.ShowWeaponCost(false);
                SkillPreviewBtn.gameObject.SetActive(true);
            }
            else
            {
                SkillPreviewBtn.gameObject.SetActive(false);
                SkillCard.SetHighLight(true);
                SkillCard.ShowWeaponCost(true);
                skillReady = true;
            }

            SkillCard.SetCardRegion(CardRegion);
        }
        else
        { 
            // No unit or no skills: the card goes BLANK, the cooldown readouts are hidden and
            // skillReady stays false.
            SkillCard.m_Mode = CBUI_Card.EMode.BLANK;
            CD.gameObject.SetActive(false);
            CDBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Showing maps to Play(-1) or SetLocation(0), hiding to Play(1) or SetLocation(1); the anim
    /// parameter shadows the Animator field of the same name.
    /// </summary>
    public void Show(bool show, bool anim)
    {
        if (anim)
        {
            if (show)
            {
                animatorController.Play(-1);
            }
            else
            {
                animatorController.Play(1);
            }
        }
        else
        {
            if (show)
            {
                animatorController.SetLocation(0);
            }
            else
            {
                animatorController.SetLocation(1);
            }
        }
    }

    /// <summary>
    /// A card that is not ready is kept raised whatever the caller asks; only a ready card is
    /// lowered by 90. The tween moves the card's parent, not the card, so it does not clash with
    /// the card's own tweens.
    /// </summary>
    public void showCardInAction(bool show)
    {
        if (!skillReady)
        {
            show = true;
        }

        if (show)
        {
            iTween.Stop(SkillCard.transform.parent.gameObject);
            iTween.MoveTo(SkillCard.transform.parent.gameObject, iTween.Hash("position", Vector3.zero, "time", 0.3f, "isLocal", true));
        }
        else
        {
            iTween.Stop(SkillCard.transform.parent.gameObject);
            iTween.MoveTo(SkillCard.transform.parent.gameObject, iTween.Hash("position", new Vector3(0, -90, 0), "time", 0.3f, "isLocal", true));
        }
    }
}
