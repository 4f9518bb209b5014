/*
 * Discard target for cards. SetUICard registers the dragged card and sets the discard cost from
 * the current unit's DiscardSP status. When the pointer enters with that card, the SP cost is
 * previewed; a left-button release over the bin asks action selection to discard it, and leaving
 * restores the card and the cost display. LateUpdate pulls the hovered card into the bin and shows
 * the cost badge only while hovering.
 */
using UnityEngine;

public class CBUI_RubbishBin : CSingleton<CBUI_RubbishBin>
{

    public GameObject HightLightText;
    public GameObject NormalText;
	public GameObject RubbishBin;

    public Animator anim;

    public GameObject CostViewPrefab;
    public Transform CostViewTrs;
    private CB_CostView _costView;
    public CB_CostView CostView
    {
        get
        {
            if (_costView == null)
            {
                _costView = GameObject.Instantiate(CostViewPrefab).GetComponent<CB_CostView>();
                _costView.transform.parent = CostViewTrs;
                _costView.transform.localPosition = Vector3.zero;
                _costView.transform.localScale = Vector3.one;
                _costView.transform.localRotation = Quaternion.identity;
            }
            return _costView;
        }
    }

    public AudioClip sfx;

    CB_ActionData DiscardAD;
    CUI_AnimatorController animContorller;
    [HideInInspector]
    public CBUI_Card _enteredCard;
    CBUI_Card _card;

	// Use this for initialization
	void Start () 
    {
        DiscardAD = CDatabase.getActionData("_Card_Discard");
        CostView.SetType(CB_CostView.ColorType.Normal);
        animContorller = new CUI_AnimatorController(anim, 1, "speed", "Play");
        
        // This must follow the controller's creation, since Show uses it.
        Show(false, false);
        
    }

    void LateUpdate()
    {
        if (_card != null && _enteredCard != null)
        {
			_enteredCard.innerWrap.transform.position = RubbishBin.transform.position;
			// Uses unscaled time, so the shrink keeps the same pace at any game speed; at 60 fps t
			// is 0.1, so each frame keeps 90% of the x and y scale.
			_enteredCard.innerWrap.transform.localScale = Vector3.Lerp(_enteredCard.innerWrap.transform.localScale, new Vector3(0,0,1), 6 * Time.unscaledDeltaTime);
            CostView.transform.localScale = Vector3.Lerp(CostView.transform.localScale, Vector3.one, 10 * Time.unscaledDeltaTime);
        }
        else {
            CostView.transform.localScale = Vector3.Lerp(CostView.transform.localScale, Vector3.zero, 10 * Time.unscaledDeltaTime);
        }
    }

    void OnMouseEnter() {
        if (_card != null)
        {
            _enteredCard = _card;
            NormalText.gameObject.SetActive(false);
            HightLightText.gameObject.SetActive(true);
            // The preview appears only if the discard is affordable: with 3 SP and a cost of 2,
            // the meter shows 1 left. With 1 SP, nothing is previewed, but the animation still
            // plays.
            if (CSingleton<CB_Manager>.Instance.m_currentTurnData.m_currentSP - DiscardAD.m_SP >= 0)
            {
                CSingleton<CBUI_ActionSelection>.Instance.UIClearCard();
                CSingleton<CBUI_UnitQueue>.Instance.SetSPUsing(CSingleton<CB_Manager>.Instance.m_currentTurnData, CSingleton<CB_Manager>.Instance.m_currentTurnData.m_currentUnit, CSingleton<CB_Manager>.Instance.m_currentTurnData.m_currentSP, DiscardAD.m_SP);
                CSingleton<CBUI_CostMeter>.Instance.SetCostUsing(CSingleton<CB_Manager>.Instance.m_currentTurnData.m_currentSP - DiscardAD.m_SP);
            }
            anim.Play("Start");
        }
    }

    void OnMouseOver()
    {
        if (_enteredCard != null && Input.GetMouseButtonUp(0))
        {
            if (CSingleton<CBUI_ActionSelection>.Instance.UIEvent_Discard(_enteredCard))
            {
                anim.Play("Eat");
                CGlobalManager.Instance.AudioManager.PlaySFX(sfx);
            }
            else
            {
                anim.Play("End");
            }
            NormalText.gameObject.SetActive(true);
            HightLightText.gameObject.SetActive(false);
            // Whether or not the discard succeeded, the card's inner wrap is restored and both
            // references are cleared, so the next drop needs a new SetUICard.
            _enteredCard.innerWrap.transform.localPosition = Vector3.zero;
            _enteredCard.innerWrap.transform.localScale = Vector3.one;
            _card = null;
            _enteredCard = null;
        }
    }

    void OnMouseExit()
    {
        if (_card != null)
        {
			NormalText.gameObject.SetActive(true);
            HightLightText.gameObject.SetActive(false);
            _card.innerWrap.transform.localPosition = Vector3.zero;
            _card.innerWrap.transform.localScale = Vector3.one;
            // Sets the SP in use back to 0 and redraws the meter from the turn data, which undoes
            // the preview.
            CSingleton<CBUI_UnitQueue>.Instance.SetSPUsing(CSingleton<CB_Manager>.Instance.m_currentTurnData, CSingleton<CB_Manager>.Instance.m_currentTurnData.m_currentUnit, CSingleton<CB_Manager>.Instance.m_currentTurnData.m_currentSP, 0);
            CSingleton<CBUI_CostMeter>.Instance.SetCost(CSingleton<CB_Manager>.Instance.m_currentTurnData);
            anim.Play("End");
        }
        _enteredCard = null;
        _card = null;
    }



    public void SetUICard(CBUI_Card card)
    {
        // Skill cards are never registered, so the bin ignores them.
        if (card.actionContainer.m_actionData.m_category != CB_ActionData.EActionCategory.SKILL)
        {
            _card = card;
            DiscardAD.m_SP = CSingleton<CB_Manager>.Instance.m_currentUnit.GetStatus("DiscardSP").Int;
            CostView.SetNumber(DiscardAD.m_SP);
        }
    }

    public void RemoveUICard(CBUI_Card card)
    {
        // Clears only when the same card is removed, so a newer registration stays in place.
        if (_card == card)
        {
            _card = null;
        }
    }

    public void Show(bool show, bool anim)
    {
        // When animated, Play(-1) shows and Play(1) hides; otherwise the controller jumps to
        // location 0 for shown or 1 for hidden.
        if (anim)
        {
            if (show)
                animContorller.Play(-1);
            else
                animContorller.Play(1);
        }
        else
        {
            if (show)
                animContorller.SetLocation(0);
            else
                animContorller.SetLocation(1);
        }
    }
}
