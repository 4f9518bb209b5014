/*
 * Move button. Pressing it stops view control and marks a hold, and leaving the button while held
 * sends the move card to action selection. Releasing, or re-entering while still held, ends the
 * hold and restarts view control. Re-entering in the USING state also asks action selection to
 * clear the card, and if that succeeds, returns the highlight to ON.
 */
using UnityEngine;

public class CBUI_MoveBtn : CSingleton<CBUI_MoveBtn>
{
    public enum EHightLight {
        OFF,
        ON,
        USING,
        CANCEL,
    }

    public GameObject CostViewPrefab;

    [SerializeField]
    private Transform _costViewTrs;
    /// <summary>
    /// On first use, it is built from the prefab under _costViewTrs with its local transform reset,
    /// unless one is already assigned in the inspector.
    /// </summary>
    private CB_CostView CostView
    {
        get
        {
            if (_costView == null)
            {
                _costView = GameObject.Instantiate(CostViewPrefab).GetComponent<CB_CostView>();
                _costView.transform.parent = _costViewTrs;
                _costView.transform.localPosition = Vector3.zero;
                _costView.transform.localScale = Vector3.one;
                _costView.transform.localRotation = Quaternion.identity; 
            }
            return _costView;
        }
    }

    [SerializeField]
    private CB_CostView _costView;

    private bool holding = false;

    [SerializeField]
    private EHightLight _hightLight = EHightLight.ON;
    /// <summary>
    /// The setter goes through HighLightView, which stores the new state.
    /// </summary>
    public EHightLight m_HightLight
    {
        get
        {
            return _hightLight;
        }
        set
        {
            HighLightView(value);
        }
    }

    void Awake()
    {
        m_HightLight = EHightLight.ON;
        CostView.SetNumber(2);
        CostView.SetActiveMode(true);
    }


    void Update()
    {
        // The M key replays a press, a drag-out and a release. The exit must run before the
        // release, because the release clears holding and the exit would then return early.
        if (Input.GetKeyDown(KeyCode.M))
        {
            OnMouseDown();
            OnMouseExit();
            OnMouseUp();
        }
    }

    private void resetControl()
    {
        holding = false;
    }

    public void OnMouseUp()
    {
        holding = false;
        CSingleton<CBUI_ViewControl>.Instance.StartViewControl();
    }

    public void OnMouseExit()
    {
        if (!holding) return;
        CSingleton<CBUI_ActionSelection>.Instance.UIEvent_MoveCard(this);
    }

    public void OnMouseOver()
    {
        
    }

    public void OnMouseEnter()
    {
        if (!holding) return;
        holding = false;
        CSingleton<CBUI_ViewControl>.Instance.StartViewControl();
        // CANCEL has no case here, so re-entering in that state only ends the hold.
        switch (_hightLight)
        {
            case EHightLight.OFF://deactived
                break;
            case EHightLight.ON: //normal
                break;
            case EHightLight.USING://my actions
            if(CSingleton<CBUI_ActionSelection>.Instance.UIClearCard())
                    m_HightLight = EHightLight.ON;
                break;
        }
    }

    public void OnMouseDown()
    {
        holding = true;
        CSingleton<CBUI_ViewControl>.Instance.StopViewControl();
    }

    void HighLightView(EHightLight state)
    {
        switch (state)
        {
            case EHightLight.OFF:
                break;
            case EHightLight.ON:
                break;
            case EHightLight.USING:
                break;
            case EHightLight.CANCEL:
                break;
        }
        _hightLight = state;
    }



}
