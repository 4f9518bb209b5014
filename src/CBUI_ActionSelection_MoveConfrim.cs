/*
 * Confirm widget for a dragged move. Show places the confirm button over the move's floor target.
 * UIShow then either confirms at once when the player setting asks for it or activates the widget.
 * Pressing the button confirms the move and clicking the widget itself cancels it; both hide the
 * widget.
 */
using UnityEngine;
using IxriTro.Discription.Standard;

public class CBUI_ActionSelection_MoveConfrim : MonoBehaviour
{

    public CUI_Button confrimBtn;
    public GameObject CostViewPrefab;
    public Transform CostViewTrs;

    CB_CostView _costView;
    /// <summary>
    /// Built from the prefab on first use and parented under CostViewTrs with an identity local
    /// transform.
    /// </summary>
    public CB_CostView CostView
    {
        get
        {
            if (_costView == null)
            {
                GameObject go = GameObject.Instantiate(CostViewPrefab) as GameObject;
                _costView = go.GetComponent<CB_CostView>();
                _costView.transform.parent = CostViewTrs;

                _costView.transform.localPosition = Vector3.zero;
                _costView.transform.localScale = Vector3.one;
                _costView.transform.localRotation = Quaternion.identity;
            }
            return _costView;
        }
    }

    // Use this for initialization
    void Start()
    {
        this.confrimBtn.OnDown += (btn) =>
        {
            CBUI_ActionSelection.Instance.UIEvent_MoveConfirm();
            gameObject.SetActive(false);
        };
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnMouseDown()
    {
        CBUI_ActionSelection.Instance.UIEvent_MoveCancel();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 1 after Show, 2 once the widget has been made visible; UIShow acts only at 1, so repeated
    /// calls don't reopen it.
    /// </summary>
    int step;

    public void Show(Vector3 FloorPos)
    {
        CostView.SetNumber(2);
        CostView.SetType(CB_CostView.ColorType.Normal);
        // Projects the floor point to screen pixels and zeroes depth. It then turns that into an
        // offset from the UI camera and divides by that camera's world scale; e.g. an offset x of
        // 2 with scale 0.01 gives local x 200.
        Vector3 pos =  C4CameraWorldToScreenPointDynamicResolutionSolution.WorldToScreenPointUsingRawProjectionMatrix(CSingleton<CB_Camera>.Instance.mainCamera, FloorPos);

        pos.z = 0;
        pos = CSingleton<CBUI_Camera>.Instance.mainCamera.ScreenToWorldPoint(pos) - CSingleton<CBUI_Camera>.Instance.transform.position;
        Vector3 lossy_scale =  CSingleton<CBUI_Camera>.Instance.transform.lossyScale;
        Vector3 loc = this.confrimBtn.transform.localPosition;
        loc.x = pos.x / lossy_scale.x;
        loc.y = pos.y / lossy_scale.y;
        this.confrimBtn.transform.localPosition = loc;
        step = 1;
    }

    public void UIShow()
    {
        if (step == 1)
        {
            if (CPlayerSetting.GameSetting.AutoMoveConfirm)
            {
                CBUI_ActionSelection.Instance.UIEvent_MoveConfirm();
            }
            else
            {
                this.gameObject.SetActive(true);
                step = 2;
            }
        }
    }

}
