/*
 * A draggable hand card that shows an action's weapon view and is played by dragging it out of its
 * region or by a number key. OnMouseDown starts holding, OnMouseDrag projects the pointer onto the
 * card's plane and calls SOnMouseExit or SOnMouseEnter depending on whether the point left the
 * region given by SetCardRegion, LateUpdate eases the card toward that point, and OnMouseUp sends
 * it home. Every mode change goes through SetMode, which compares the new mode with the old _mode
 * before storing it.
 */
using System;
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;

public class CBUI_Card : MonoBehaviour
{
    public enum EMode
    {
        OFF, ON, BLANK, USING
    }

    #region parameters
    [SerializeField]
    private EMode _mode = EMode.BLANK;

    public EMode m_Mode
    {
        get { return _mode; }
        set { SetMode(value); }
    }

    public CB_ActionContainer actionContainer;
    private CB_UnitObject unitObj;

    [FoldoutGroup("Reference")]
    [SerializeField]
    private Animator DragOutEffect;
    [FoldoutGroup("Reference")]
    [SerializeField]
    private GameObject HighLightEffect;
    [FoldoutGroup("Reference")]
    [SerializeField]
    public Transform wrap;
    [FoldoutGroup("Reference")]
    [SerializeField]
    public Transform innerWrap;
    [FoldoutGroup("Reference")]
    [SerializeField]
    private Transform cardInfo;

    private CUI_AnimatorController animControll;

    [SerializeField]
    private GameObject weaponViewPrefab;
    [HideInInspector]
    [SerializeField]
    private CB_WeaponView _weaponView;
    /// <summary>
    /// Created lazily under innerWrap with a zeroed local transform; SetMode touches it for every
    /// mode, so the first mode change instantiates it.
    /// </summary>
    private CB_WeaponView weaponView
    {
        get
        {
            if (_weaponView == null)
            {
                _weaponView = Instantiate(weaponViewPrefab).GetComponent<CB_WeaponView>();
                _weaponView.transform.parent = innerWrap;
                _weaponView.transform.localPosition = Vector3.zero;
                _weaponView.transform.localScale = Vector3.one;
                _weaponView.transform.localRotation = Quaternion.identity;
            }
            return _weaponView;
        }
    }

    [Serializable]
    public class CCardRegion
    {
        public Transform RegionY;
        public Transform RegionX1;
        public Transform RegionX2;
        public Transform OverlayZ;
    }
    private CCardRegion CardRegion;

    float offyPos = -250;
    #endregion

    public void SetCardRegion(CCardRegion cardRegion)
    {
        CardRegion = cardRegion;
    }

    bool holding;
    /// <summary>
    /// Set after the first add attempt of a press and cleared in OnMouseDown, so dragging out tries
    /// to add the card once per press.
    /// </summary>
    bool tryAddcard;

    public void Start()
    {
        animControll = new CUI_AnimatorController(DragOutEffect, 0, "speed", "Play");
    }

    /// <summary>
    /// Rebuilds from the stored unit and container; a card in use is left alone and a BLANK card
    /// stays blank.
    /// </summary>
    public void ReSetUp()
    {
        if (_mode == EMode.USING)
        {
            return;
        }

        if (_mode == EMode.BLANK)
        {
            ReSetUp(unitObj, null);
        }
        else
        {
            ReSetUp(unitObj, actionContainer);
        }

        resetControl();
    }

    public void ReSetUp(CB_UnitObject unit, CB_ActionContainer actionContainer)
    {
        // A null container only switches the card to BLANK and returns; unitObj and the
        // actionContainer field keep their earlier values.
        if (actionContainer == null)
        {
            actionContainer = null;
            m_Mode = EMode.BLANK;
            return;
        }
        
        CB_ActionData ad = actionContainer.m_actionData;
        
        if (unit != null)
        {
            this.unitObj = unit;
            weaponView.GeneralSet(ad, unit);

            // The card is OFF if the unit lacks the action's class or the turn's SP is below its
            // cost, for example 3 SP against a cost of 4; otherwise ON. With a null unit the mode
            // is left as it was.
            if (!unitObj.unitData.ContainClass(actionContainer.m_actionData.m_desc.m_unitClass) ||
                CB_Manager.Instance.m_currentTurnData.m_currentSP < actionContainer.m_actionData.m_action.SPCost())
            {
                m_Mode = EMode.OFF;
                weaponView.SetActiveMode(false);
            }
            else
            {
                m_Mode = EMode.ON;
                weaponView.SetActiveMode(true);
            }
        }
        this.actionContainer = actionContainer;

        resetControl();
    }

    void resetControl()
    {
        holding = false;
        innerWrap.transform.localPosition = Vector3.zero;
        innerWrap.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Release: camera view control resumes, the card leaves the rubbish bin, mousepos moves to the
    /// wrap's parent and the wrap is tweened back home.
    /// </summary>
    public void OnMouseUp()
    {
        holding = false;

        CSingleton<CBUI_ViewControl>.Instance.StartViewControl();
        CBUI_Manager.Instance.ShowWeaponInfo(false,null);

        mousepos = wrap.transform.parent.position;

        CBUI_RubbishBin.Instance.RemoveUICard(this);

        iTween.MoveTo(wrap.gameObject, iTween.Hash("position", new Vector3(0, 0, 0), "islocal", true, "time", 0.5f));
    }

    /// <summary>
    /// Runs while dragging outside the region. OFF and ON cards both attempt UIAddCard; on success
    /// the card enters USING, plays the drag-out effect and keeps the weapon info shown, on failure
    /// the info is hidden.
    /// </summary>
    public void SOnMouseExit()
    {
        if (!holding)
        {
            return;
        }
        if (tryAddcard)
        {
            return;
        }
        switch (_mode)
        {
            case EMode.OFF:
            case EMode.ON:
                if (CBUI_ActionSelection.Instance.UIAddCard(this))
                {
                    m_Mode = EMode.USING;
                    animControll.Play(1);
                    CBUI_Manager.Instance.ShowWeaponInfo(true, this.actionContainer.m_actionData);
                }
                else
                {
                    CBUI_Manager.Instance.ShowWeaponInfo(false, null);
                }
                tryAddcard = true;
                break;
            case EMode.USING:
                break;
        }
    }

    /// <summary>
    /// Back inside the region while USING: the selection is cleared and, if that succeeds, the card
    /// is rebuilt to ON or OFF, which makes SetMode play the effect backwards. Clearing holding
    /// ends the drag so the card eases home.
    /// </summary>
    public void SOnMouseEnter()
    {
        if (!holding)
        {
            return;
        }
        switch (_mode)
        {
            case EMode.OFF:
                break;
            case EMode.ON:
                break;
            case EMode.USING:

                if (CBUI_ActionSelection.Instance.UIClearCard())
                {
                    ReSetUp(unitObj, actionContainer);
                }
                CBUI_RubbishBin.Instance.SetUICard(this);

                CBUI_Manager.Instance.ShowWeaponInfo(false, null);

                holding = false;

                break;
        }
    }

    public void OnMouseDrag()
    {
        if (holding)
        {
            Ray visionRay = CBUI_Camera.Instance.mainCamera.ScreenPointToRay(Input.mousePosition);
            // Intersects the pointer ray with the plane at the wrap's z. Example: ray origin z
            // -10, direction z 0.5 and wrap z 0 give multi 20, and GetPoint(20) lands on z 0.
            float multi = (wrap.transform.position.z - visionRay.origin.z) / visionRay.direction.z;
            Vector3 pos = visionRay.GetPoint(multi);

            mousepos = pos;

            float minX = float.MinValue;
            float maxX = float.MaxValue;

            if (CardRegion.RegionX2 != null)
            {
                maxX = CardRegion.RegionX2.position.x;
            }
            if (CardRegion.RegionX1 != null)
            {
                minX = CardRegion.RegionX1.position.x;
            }
            // The two tests are exact complements, so each held frame fires exactly one of exit or
            // enter; a null X bound leaves that side open.
            if ((mousepos - CardRegion.RegionY.position).y >= 0 || mousepos.x <= minX || mousepos.x >= maxX)
            {
                SOnMouseExit();
            }
            if ((mousepos - CardRegion.RegionY.position).y < 0 && mousepos.x > minX && mousepos.x < maxX)
            {
                SOnMouseEnter();
            }
        }
    }

    public void OnMouseOver()
    {
    }

    /// <summary>
    /// Press: other HUDs are hidden, holding starts, the add attempt is re-armed, and stopping the
    /// wrap's tween hands its position to LateUpdate.
    /// </summary>
    public void OnMouseDown()
    {
        CBUI_Manager.Instance.HideAllExtraUnitHud();

        holding = true;
        tryAddcard = false;
        mousepos = wrap.transform.position;

        if (m_Mode != EMode.BLANK)
        {
            CBUI_Manager.Instance.ShowWeaponInfo(true, actionContainer.m_actionData);
        }

        CBUI_ViewControl.Instance.StopViewControl();
        CBUI_RubbishBin.Instance.SetUICard(this);

        iTween.Stop(wrap.gameObject);
    }

    private void SetMode(EMode state)
    { 
        switch (state)
        {
            // Leaving USING for OFF or ON reverses the effect and stops the pending hide coroutine
            // before the card contents are shown again.
            case EMode.OFF:
                if (_mode == EMode.USING)
                {
                    animControll.Play(-1);
                    StopAllCoroutines();
                }
                weaponView.gameObject.SetActive(true);
                weaponView.SetActiveMode(false);
                cardInfo.gameObject.SetActive(true);
                break;
            case EMode.ON:
                if (_mode == EMode.USING)
                {
                    animControll.Play(-1);
                    StopAllCoroutines();
                }
                weaponView.SetActiveMode(true);
                weaponView.gameObject.SetActive(true);
                cardInfo.gameObject.SetActive(true);
                break;
            case EMode.BLANK:
                weaponView.SetActiveMode(false);
                weaponView.gameObject.SetActive(false);
                cardInfo.gameObject.SetActive(true);
                // BLANK drops the wrap to local y -250; while not held, LateUpdate then eases it
                // back toward zero.
                wrap.localPosition = new Vector3(0, offyPos, 0);
                break;
            case EMode.USING:
                // Only one hide can be pending, since earlier coroutines are stopped before the
                // 0.3 s wait, and WaitForSeconds follows Time.timeScale.
                StopAllCoroutines();
                StartCoroutine(WaitCardDisappear(0.3f));
                break;
        }

        _mode = state;
    }

    public void SetHighLight(bool show)
    {
        HighLightEffect.SetActive(show);
    }

    IEnumerator WaitCardDisappear(float sec)
    {
        yield return new WaitForSeconds(sec);
        cardInfo.gameObject.SetActive(false);
        weaponView.gameObject.SetActive(false);
    }
     

    public KeyCode keybind;
    Vector3 mousepos;
    public void LateUpdate()
    {
        if (holding)
        {
            // While held the wrap follows mousepos in world space at the OverlayZ depth; a factor
            // of 15 × unscaledDeltaTime covers about a quarter of the gap per frame at 60 fps
            // regardless of time scale.
            float z = CardRegion.OverlayZ.position.z;
            mousepos.z = z;
            wrap.transform.position = Vector3.Lerp(wrap.transform.position,
                mousepos, 15f * Time.unscaledDeltaTime);
        }
        else
        {
            wrap.transform.localPosition = Vector3.Lerp(wrap.transform.localPosition, Vector3.zero, 15f * Time.unscaledDeltaTime);
        }

        // The key stands in for the mouse: pressing it also makes an immediate exit attempt, so
        // the card tries to join the selection at once; holding drags and release ends.
        if (Input.GetKeyDown(keybind))
        {
            OnMouseDown();
            SOnMouseExit();
        }
        if (Input.GetKey(keybind))
        {
            OnMouseDrag();
        }
        if (Input.GetKeyUp(keybind))
        {
            OnMouseUp();
        }
    }

    public void ShowWeaponCost(bool show)
    {
        weaponView.ShowCost(show);
    }
}
