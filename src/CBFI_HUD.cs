/*
 * Drives one unit's in-world HUD: an HP ring sized to the unit's radius, a team-coloured base, a
 * click collider, a cycling buff icon strip and an overlay placed in UI-camera space. UpdateHud
 * copies state from a unit object into the Size, HpMax and Hp setters and the buff slots, and
 * records unitid, which ShowLocator, the click handlers and the info button use to look the unit
 * up again. Each frame, Update eases a displayed HP value (_lastHP) toward either the real HP or a
 * previewed HP. LateUpdate projects anchor points from the battle camera into the UI camera. SetUp
 * must receive the unit view before the buff strip is drawn, because LateUpdate scales the strip
 * to zero while UnitView is null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Sirenix.OdinInspector;

public class CBFI_HUD : MonoBehaviour
{
    /// <summary>
    /// Applies a radius in Unity units to every ring, label, anchor and the collider, and ignores a
    /// value equal to the current one. Zero or less hides the HUD and disables clicking. The three
    /// bars are initialised at radius minus 0.07, so they sit inside the circle; for example, size
    /// 0.5 gives 0.43, and the HP label goes to z 0.44.
    /// </summary>
    public float Size
    {
        set
        {
            if (_size != value)
            {
                if (value <= 0)
                {
                    hud.gameObject.SetActive(false);
                    ClickCollider.enabled = false;
                }
                else
                {
                    hud.gameObject.SetActive(true);
                    ClickCollider.enabled = true;
                    hpbar.Init(value - 0.07f, 0.05f, 0.5f, new Color(0.2f, 1f, 0.2f, 0.7f));
                    hpPreviewBar.Init(value - 0.07f, 0.05f, 0.5f, new Color(0.2f, 1f, 0.2f, 0.7f));
                    hpbarBase.Init(value - 0.07f, 0.05f, 0.5f, new Color(0f, 0f, 0f, 0.7f));
                    hudCircle.SetSize(value);
                    hpNum.transform.localPosition = new Vector3(0f, 0.064f, value - 0.06f);
                    ClickCollider.radius = value;
                    UnitCenter.localPosition = new Vector3(0, value, 0);
                    UnitTop.localPosition = new Vector3(0, value * 1.2f, 0);
                }
                // The value is stored even when the HUD is hidden, so ShowLocator's _size > 0
                // check sees that state.
                _size = value;
            }
        }
    }
    [FoldoutGroup("Reference", expanded: false)]
    public AudioSource VoiceAudioSource;

    [FoldoutGroup("Reference", expanded: false), SerializeField]
    CBFI_Locator loactor;

    [FoldoutGroup("Reference", expanded: false)]
    public Transform OverlayHud;

    [FoldoutGroup("Reference", expanded: false)]
    public Transform UnitCenter;

    [FoldoutGroup("Reference", expanded: false)]
    public Transform UnitTop;



    [FoldoutGroup("Reference", expanded: false)]
    public CapsuleCollider ClickCollider;


    [Title("UnitInfoBtn")]
    [FoldoutGroup("Reference", expanded: false), SerializeField]
    CUI_Button ShowUnitInfoBtn;
    [FoldoutGroup("Reference", expanded: false), SerializeField]
    Animator ShowUnitInfoBtnAnimator;
    [FoldoutGroup("Reference", expanded: false), SerializeField]
    CUI_Button HideUnitInfoBtn;
    [FoldoutGroup("Reference", expanded: false), SerializeField]
    GameObject ShowUnitInfo;

    [Title("UnitCircle")]
    [FoldoutGroup("Reference", expanded: false)]
    public Transform hud;
    [FoldoutGroup("Reference", expanded: false)]
    public CGeo2D_Cricle hpbar;
    [FoldoutGroup("Reference", expanded: false)]
    public CGeo2D_Cricle hpPreviewBar;
    [FoldoutGroup("Reference", expanded: false)]
    public GameObject hpPreviewDead;
    [FoldoutGroup("Reference", expanded: false)]
    public CGeo2D_Cricle hpbarBase;
    [FoldoutGroup("Reference", expanded: false)]
    public CBFI_HUD_Circle hudCircle;
    [FoldoutGroup("Reference", expanded: false)]
    public TMPro.TMP_Text hpNum;
    [FoldoutGroup("Reference", expanded: false)]
    public Transform TowardsCam;


    [FoldoutGroup("Reference", expanded: false)]
    public MeshRenderer hudBase;
    [FoldoutGroup("Reference", expanded: false)]
    public MeshRenderer hudBaseF;
    [FoldoutGroup("Reference", expanded: false)]
    public Material hudMtlRed;
    [FoldoutGroup("Reference", expanded: false)]
    public Material hudMtlBlue;
    [FoldoutGroup("Reference", expanded: false)]
    public Material hudMtlRedF;
    [FoldoutGroup("Reference", expanded: false)]
    public Material hudMtlBlueF;
    [FoldoutGroup("Reference", expanded: false)]
    public Material hudMtlAtla;


    [Title("Buff")]
    [FoldoutGroup("Reference", expanded: false)]
    public Transform BuffTrs;
    [FoldoutGroup("Reference", expanded: false)]
    public List<CBFI_HUD_Buff> buffs;


    /// <summary>
    /// Starts at -1 so that the first Size assignment, including zero, always differs from it and
    /// is applied.
    /// </summary>
    float _size = -1;

    /// <summary>
    /// The displayed HP, eased by Update toward _hp or _hpPreview. It starts at 0, so the bar fills
    /// up from empty after the first UpdateHud.
    /// </summary>
    float _lastHP = 0;
    int _hp = 0;
    /// <summary>
    /// Tints the bar red when HP drops and yellow when it rises; Update then fades the tint back to
    /// green. An equal value leaves the colour alone. The label is rewritten even while a preview
    /// is shown.
    /// </summary>
    public int Hp
    {
        set
        {
            if (value < _hp)
            {
                hpbar.m_color = new Color(1f, 0f, 0f, 0.7f);
            }
            else if (value > _hp)
            {
                hpbar.m_color = new Color(1f, 1f, 0f, 0.7f);
            }

            hpNum.text = value.ToString();
            _hp = value;
        }
    }
    int _hpMax = 0;
    public int HpMax
    {
        set
        {
            _hpMax = value;
            // Re-runs the Hp setter with the unchanged value, which only refreshes the label.
            Hp = _hp;
        }
    }

    int _hpPreview = 0;
    bool showHpPreview = false;
    /// <summary>
    /// Puts Update into preview mode: the label shows the predicted hp, the main bar eases toward
    /// it, and hpPreviewBar covers the gap between it and the current HP. An hp of 0 or less also
    /// shows the death marker. StopHpPreview reverses all of this and restores the label to _hp.
    /// </summary>
    public void ShowHpPreview(int hp)
    {
        showHpPreview = true;
        hpNum.text = hp.ToString();
        _hpPreview = hp;
        hpPreviewBar.gameObject.SetActive(true);
        if (hp <= 0)
        {
            hpPreviewDead.SetActive(true);
        }
    }

    public void StopHpPreview()
    {
        showHpPreview = false;
        hpNum.text = _hp.ToString();
        hpPreviewBar.gameObject.SetActive(false);
        hpPreviewDead.SetActive(false);
    }

    /// <summary>
    /// Stays -1 until UpdateHud runs. The click handlers compare it with the current unit's id.
    /// </summary>
    int unitid = -1;

    public void Show(bool show)
    {
        hud.gameObject.SetActive(show);
    }

    /// <summary>
    /// Player1 uses atlas band y 0.6–1.0 for the base and the first tile (x 0, width 0.0625) for
    /// the front. Every other team uses band 0.2–0.6 and the second tile at x 0.0625.
    /// </summary>
    public void UpdateHud(CB_UnitObject unit)
    {
        unitid = unit.m_id;
        Rect atlaRect;
        Rect atlaRect2;
        if (unit.m_team == EB_Team.Player1)
        {
            atlaRect = new Rect(0, 0.6f, 1f, 0.4f);
            atlaRect2 = new Rect(0, 0f, 0.0625f, 0.2f);
        }
        else
        {
            atlaRect = new Rect(0, 0.2f, 1f, 0.4f);
            atlaRect2 = new Rect(0.0625f, 0f, 0.0625f, 0.2f);
        }
        hudBase.material = hudMtlAtla;
        hudBaseF.material = hudMtlAtla;
        CGeo2D basegeo2D = hudBase.GetComponent<CGeo2D>();
        basegeo2D.shouldOverrideDefaultUVToCustomAtlaRect = true;
        basegeo2D.normalizedCustomUVRect = atlaRect;
        CGeo2D basegeo2DF = hudBaseF.GetComponent<CGeo2D>();
        basegeo2DF.shouldOverrideDefaultUVToCustomAtlaRect = true;
        basegeo2DF.normalizedCustomUVRect = atlaRect2;

        // HpMax is set before Hp, so the Hp call compares unit.m_hp with the previous value to
        // pick a tint; a unit refreshed after taking damage therefore flashes red.
        Size = unit.m_radius.unityUnit;
        HpMax = unit.GetStatus("HpMax").Int;
        Hp = unit.m_hp;

        // All slots are hidden first, then slots are filled from index 0, one for each buff that
        // has an icon. When icons outnumber slots, buffs[0] is cloned under the same parent and
        // added, so the list only grows and needs at least one slot. BuffTrs stays hidden unless
        // some buff has an icon.
        BuffTrs.gameObject.SetActive(false);
        for (int i = 0; i < buffs.Count; i++)
        {
            buffs[i].gameObject.SetActive(false);
        }
        int buffCounter = 0;
        for (int i = 0; i < unit.m_buff.Count; i++)
        {
            CB_Buff.CIcon ico = unit.m_buff[i].m_buff.GetIcon();
            if (ico != null)
            {
                BuffTrs.gameObject.SetActive(true);
                if (buffCounter >= buffs.Count)
                {
                    CBFI_HUD_Buff newhb = GameObject.Instantiate(buffs[0].gameObject, buffs[0].transform.parent).GetComponent<CBFI_HUD_Buff>();
                    buffs.Add(newhb);
                }
                buffs[buffCounter].Set(ico);
                buffs[buffCounter].gameObject.SetActive(true);
                buffCounter++;
            }
        }
        for (int i = buffCounter; i < buffs.Count; i++)
        {
            buffs[i].gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Showing looks the unit up by unitid and shows the locator in its team colours. Only for the
    /// current Player1 unit with a visible HUD does it widen the collider to height 1.2 and the
    /// full radius. Hiding shrinks the collider to height 0.8 and 70% of the radius; for example,
    /// size 0.5 gives 0.35.
    /// </summary>
    public void ShowLocator(bool show)
    {
        if (show)
        {
            var unit = CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(unitid);
            loactor.Show(true, unit.m_team);
            if (CSingleton<CB_Manager>.Instance.m_currentUnit.m_id == unitid && unit.m_team == EB_Team.Player1 && _size > 0)
            {
                ClickCollider.height = 1.2f;
                ClickCollider.radius = _size;
            }
        }
        else
        {
            loactor.Show(false, EB_Team.World);
            ClickCollider.height = 0.8f;
            ClickCollider.radius = _size * 0.7f;
        }
    }

    void LateUpdate()
    {
        // Only yaw toward the battle camera is kept (x and z are zeroed), so TowardsCam turns
        // about the vertical axis and stays upright.
        TowardsCam.LookAt(CSingleton<CB_Camera>.Instance.mainCamera.transform);
        Vector3 euler = TowardsCam.eulerAngles;
        euler.x = 0;
        euler.z = 0;
        TowardsCam.eulerAngles = euler;
        // UnitCenter is projected to the screen with the battle camera and unprojected with the UI
        // camera. The result is then offset along world z by 95% of the UI camera's far clip
        // plane.
        if (OverlayHud.gameObject.activeSelf)
        {
            OverlayHud.rotation = CSingleton<CBUI_Camera>.Instance.mainCamera.transform.rotation;
            Vector3 pt = C4CameraWorldToScreenPointDynamicResolutionSolution.WorldToScreenPointUsingRawProjectionMatrix(CSingleton<CB_Camera>.Instance.mainCamera, UnitCenter.position);
            Vector3 pos = CSingleton<CBUI_Camera>.Instance.mainCamera.ScreenToWorldPoint(pt);
            OverlayHud.position = pos + new Vector3(0, 0, CSingleton<CBUI_Camera>.Instance.mainCamera.farClipPlane * 0.95f);
        }

        // The buff strip is placed the same way from UnitTop. heightScale is the on-screen pixel
        // height of one world unit above the unit, divided by 100 and clamped to 1–2; for example,
        // 150 px gives 1.5 and 60 px gives 1.
        if (UnitView != null && BuffTrs.gameObject.activeSelf)
        {
            BuffTrs.rotation = CSingleton<CBUI_Camera>.Instance.mainCamera.transform.rotation;
            Vector3 pt = C4CameraWorldToScreenPointDynamicResolutionSolution.WorldToScreenPointUsingRawProjectionMatrix(CSingleton<CB_Camera>.Instance.mainCamera, UnitTop.position);
            Vector3 uppt1 = C4CameraWorldToScreenPointDynamicResolutionSolution.WorldToScreenPointUsingRawProjectionMatrix(CSingleton<CB_Camera>.Instance.mainCamera, transform.position);
            Vector3 uppt2 = C4CameraWorldToScreenPointDynamicResolutionSolution.WorldToScreenPointUsingRawProjectionMatrix(CSingleton<CB_Camera>.Instance.mainCamera, transform.position + new Vector3(0, 1, 0));
            float heightScale = Mathf.Clamp(Mathf.Abs(uppt1.y - uppt2.y) / 100, 1, 2f);
            Vector3 pos = CSingleton<CBUI_Camera>.Instance.mainCamera.ScreenToWorldPoint(pt);
            BuffTrs.position = pos + new Vector3(0, 0, CSingleton<CBUI_Camera>.Instance.mainCamera.farClipPlane * 0.95f);
            BuffTrs.localScale = new Vector3(heightScale, heightScale, 1);
        }
        else
        {
            BuffTrs.localScale = Vector3.zero;
        }

    }

    /// <summary>
    /// _lastHP moves 5·deltaTime of the way to its target each frame. The ring uses half a circle:
    /// fraction = 0.5·_lastHP/_hpMax, so 30 of 60 gives 0.25. hpbarBase fills the rest of the half,
    /// rotated 360·fraction − 90 degrees so it starts where the HP bar ends. Normal mode stops
    /// updating once the values are approximately equal.
    /// </summary>
    void Update()
    {
        if (!showHpPreview)
        {
            if (!Mathf.Approximately(_lastHP, _hp))
            {
                _lastHP = Mathf.Lerp(_lastHP, _hp, 5f * Time.deltaTime);
                hpbar.m_fraction = (0.5f * (_lastHP)) / _hpMax;
                hpbar.m_color = Color.Lerp(hpbar.m_color, new Color(0.2f, 1f, 0.2f, 0.8f), 5f * Time.deltaTime);
                hpbarBase.m_fraction = 0.5f - hpbar.m_fraction;
                hpbarBase.transform.localEulerAngles = new Vector3(0, 360 * hpbar.m_fraction - 90, 0);
            }
        }
        else
        {
            // The main bar eases toward the preview, the preview bar spans _hp − _lastHP after it,
            // and the base fills what remains. For example, with max 60, HP 40 and displayed 25,
            // the fractions are 0.208, 0.125 and 0.167.
            _lastHP = Mathf.Lerp(_lastHP, _hpPreview, 5f * Time.deltaTime);
            hpbar.m_fraction = (0.5f * (_lastHP)) / _hpMax;
            hpbar.m_color = Color.Lerp(hpbar.m_color, new Color(0f, 1f, 0.0f, 0.75f), 5f * Time.deltaTime);
            hpPreviewBar.m_fraction = (0.5f * ((float)_hp - _lastHP)) / _hpMax;
            hpPreviewBar.transform.localEulerAngles = new Vector3(0, 360 * hpbar.m_fraction - 90, 0);
            hpbarBase.m_fraction = 0.5f - hpbar.m_fraction - hpPreviewBar.m_fraction;
            hpbarBase.transform.localEulerAngles = new Vector3(0, 360 * (hpbar.m_fraction + hpPreviewBar.m_fraction) - 90, 0);
            // v pulses as |sin(5t)| between 0 and 1, blending the preview bar between dark red
            // (0.6, 0.2, 0) and green (0, 1, 0).
            var v = Mathf.Abs(Mathf.Sin(5f * Time.timeSinceLevelLoad));
            hpPreviewBar.m_color = new Color(0.6f * (1 - v), 0.2f + 0.8f * v, 0f, 0.8f);
        }
    }

    #region Voice

    public void PlayVoice(AudioClip ac) {
        VoiceAudioSource.clip = ac;
        VoiceAudioSource.Play();
    }

    #endregion Voice

    #region Click

    bool holding = false;
    Vector3 downMousePos;
    float downMousetime = 0.0f;
    /// <summary>
    /// Records the press position and real time for OnMouseUp's tap/drag test, with at most one
    /// touch. For the current unit it also sends a press followed by an exit to the move button.
    /// </summary>
    public void OnMouseDown() {
        if (Input.touchCount <= 1 && CSingleton<CB_Manager>.Instance.m_currentUnit.m_id == unitid) {
            holding = true;
            downMousePos = Input.mousePosition;
            downMousetime = Time.realtimeSinceStartup;
            CSingleton<CBUI_MoveBtn>.Instance.OnMouseDown();
            CSingleton<CBUI_MoveBtn>.Instance.OnMouseExit();
        }

        if (Input.touchCount <= 1 && CSingleton<CB_Manager>.Instance.m_currentUnit.m_id != unitid) {
            downMousePos = Input.mousePosition;
            downMousetime = Time.realtimeSinceStartup;
        }
    }

    


    /// <summary>
    /// For the current unit, multi-touch cancels the card and the move. A drag (over 150 px within
    /// 0.3 s) or a hold (over 0.3 s) shows move confirmation at the end of the frame. A short,
    /// still tap opens the info panel and cancels the card and the move. For other units, a tap
    /// under 50 px within 0.3 s opens the panel.
    /// </summary>
    public void OnMouseUp() {
        holding = false;
        CSingleton<CBUI_CardBar>.Instance.showCardInAction(true);

        if (CSingleton<CB_Manager>.Instance.m_currentUnit.m_id == unitid) {
            if (Input.touchCount > 1) {
                CSingleton<CBUI_ViewControl>.Instance.StartViewControl();
                CSingleton<CBUI_ActionSelection>.Instance.UIClearCard();
                CSingleton<CBUI_ActionSelection>.Instance.UIEvent_MoveCancel();
            }
            else if ((Time.realtimeSinceStartup - downMousetime <= 0.3f && (Input.mousePosition - downMousePos).magnitude > 150) || Time.realtimeSinceStartup - downMousetime > 0.3f) {
                CSingleton<CBUI_ViewControl>.Instance.StartViewControl();

                StartCoroutine(WaitMoveConfrim());
            }
            else {
                StartCoroutine(WaitShowUnitInfo());
                CSingleton<CBUI_ViewControl>.Instance.StartViewControl();
                CSingleton<CBUI_ActionSelection>.Instance.UIClearCard();
                CSingleton<CBUI_ActionSelection>.Instance.UIEvent_MoveCancel();
            }
        }

        if (Input.touchCount <= 1 && CSingleton<CB_Manager>.Instance.m_currentUnit.m_id != unitid) {
            if ((Input.mousePosition - downMousePos).magnitude < 50 && Time.realtimeSinceStartup - downMousetime < 0.3f) {
                ShowUnitInfo.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shows the move confirmation only once the current frame has ended.
    /// </summary>
    IEnumerator WaitMoveConfrim()
    {
        yield return new WaitForEndOfFrame();
        CSingleton<CBUI_ActionSelection>.Instance.reference.MoveConfirm.UIShow();
    }

    IEnumerator WaitShowUnitInfo()
    {
        yield return new WaitForEndOfFrame();
        ShowUnitInfo.SetActive(true);
    }



    #endregion Click

    CB_UnitView UnitView;
    /// <summary>
    /// Moves UnitTop to the head part's position if the hierarchy has one, then zeroes local x and
    /// z so only the height is kept. LoopBuffs runs on CB_Coroutine rather than on this component.
    /// </summary>
    public void SetUp(CB_UnitView unitView) {
        UnitView = unitView;
        Transform head = UnitView.reference.hierarchyHelper.getParts(CB_HierarchyHelper.Part.Head);
        if (head != null)
        {
            UnitTop.position = head.position;
        }
        Vector3 pos = UnitTop.localPosition;
        pos.x = 0; pos.z = 0;
        UnitTop.localPosition = pos;
        CB_Coroutine.StartNewCoroutine(LoopBuffs());
    }

    /// <summary>
    /// Wires the info buttons. The hide button closes the panel. The show button closes it and
    /// opens the full info for unitid, and view control is stopped between its press and its
    /// release.
    /// </summary>
    public void Start()
    {
        ShowUnitInfo.SetActive(false);
        HideUnitInfoBtn.OnDown += delegate (CUI_Button btn) {
            ShowUnitInfo.SetActive(false);
        };
        ShowUnitInfoBtn.OnPressed += delegate (CUI_Button btn) {
            ShowUnitInfo.SetActive(false);
            CSingleton<CBUI_Manager>.Instance.ShowUnitInfo(true, CSingleton<CB_Manager>.Instance.WorldData.GetUnitObject(unitid));
        };
        ShowUnitInfoBtn.OnDown += delegate (CUI_Button btn)
        {
            CSingleton<CBUI_ViewControl>.Instance.StopViewControl();
        };
        ShowUnitInfoBtn.OnUp += delegate (CUI_Button btn)
        {
            CSingleton<CBUI_ViewControl>.Instance.StartViewControl();
        };
    }

    /// <summary>
    /// Counts the active slots on each pass. With one, slot 0 is shown fully. With more, index
    /// advances modulo the count and every other slot is hidden while the chosen slot runs its 1.5
    /// s fade; for example, three active slots give indices 1, 2, 0, 1. This relies on UpdateHud
    /// filling slots contiguously from 0.
    /// </summary>
    IEnumerator LoopBuffs() {
        int index = 0;
        while (true) {
            int buffcount = 0;
            for (int i = 0; i < buffs.Count; i++) {
                if (buffs[i].gameObject.activeSelf) {
                    buffcount++;
                }
            }
            if (buffcount == 0) {
                yield return 0;
            }
            if (buffcount == 1) {
                if(buffs[0].gameObject.activeSelf)
                    buffs[0].Show();
                yield return 0;
            } else if (buffcount > 0) {
                index++;
                index = (index + buffcount) % buffcount;
                for (int i = 0; i < buffs.Count; i++) {
                    if (i != index) {
                        buffs[i].Hide();
                    }
                }
                if(buffs[index].gameObject.activeSelf)
                    yield return CB_Coroutine.StartNewCoroutine(buffs[index].Animate());
                yield return 0;
            } else {
                yield return 0;
            }
        }
    }

    /// <summary>
    /// On show, also plays "UnitInfo_Start" on animator layer 1.
    /// </summary>
    public void ShowShowUnitInfoBtn(bool show)
    {
        ShowUnitInfo.gameObject.SetActive(show);
        if (show)
        {
            ShowUnitInfoBtnAnimator.Play("UnitInfo_Start", 1);
        }
    }
}
