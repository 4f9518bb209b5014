/*
 * Wait/end-turn button. Assigning m_mode shows either the Wait or the End object group; a sound
 * and the WaitToEndTurn animation play only on a change into END. Start builds a cost view under
 * CostViewTrs showing 2 and hooks the button press to play the end-turn sound and end the turn
 * through CBUI_ActionSelection. The N key ends the turn too, without the sound.
 */
using UnityEngine;

public class CBUI_WaitBtn : CSingleton<CBUI_WaitBtn>
{
    public GameObject CostView; 
    public Transform CostViewTrs; 
    public CUI_Button Button;


    public AudioClip EndTurnSFX;
    public AudioClip ToEndTurnSFX;
    CB_CostView _costView = null;

    public GameObject[] Wait;
    public GameObject[] End;

    public Animator anim;

    public Mode _mode = Mode.WAIT;

    public GameObject normalState;
    public GameObject highLightState;
    public Mode m_mode
    {
        get
        {
            return _mode;
        }set
        {
            // Plays only on a change into END; assigning END again, or switching to WAIT, stays
            // silent. The animation plays on layer 1.
            if (_mode != Mode.END && value == Mode.END)
            {
                CGlobalManager.Instance.AudioManager.PlaySFX(ToEndTurnSFX);
                anim.Play("WaitToEndTurn", 1);
            }
            _mode = value;
            // Both groups are turned off first, then only the group for the new mode is turned
            // back on.
            for (int i = 0; i < Wait.Length; i++)
            {
                Wait[i].SetActive(false);
            }
            for (int i = 0; i < End.Length; i++)
            {
                End[i].SetActive(false);
            }

            if (_mode == Mode.END)
            {
                for (int i = 0; i < End.Length; i++)
                {
                    End[i].SetActive(true);
                }
            }
            if (_mode == Mode.WAIT)
            {
                for (int i = 0; i < Wait.Length; i++)
                {
                    Wait[i].SetActive(true);
                }
            }
        }
    }

    public void SetState(bool hightlight)
	{
        // Exactly one of the normal and highlight objects is active after each call.
        normalState.SetActive(! hightlight);
        highLightState.SetActive(hightlight);
    }

	private void Awake()
	{
        // Runs in Awake, so the button starts in the normal state before any Start method.
        SetState(false);
    }

	void Start()
    {
        // _costView is null only until the view is first built, so it is created once.
        if (_costView  == null)
        {
            _costView = Instantiate(CostView).GetComponent<CB_CostView>();
            _costView.transform.parent = CostViewTrs;
            _costView.transform.localPosition = Vector3.zero;
            _costView.transform.localScale = Vector3.one;
            _costView.transform.localRotation = Quaternion.identity;

            _costView.SetNumber(2);
            _costView.SetType(CB_CostView.ColorType.Normal);
        }
        
        

        // Adds a handler on every Start call, and the handler plays the sound before ending the
        // turn.
        Button.OnPressed += (btn) => {
            CGlobalManager.Instance.AudioManager.PlaySFX(EndTurnSFX);
            CBUI_ActionSelection.Instance.UIEvent_TurnEnded();
        };
    }

	private void Update()
	{
        if (Input.GetKeyDown(KeyCode.N))
        {
            CBUI_ActionSelection.Instance.UIEvent_TurnEnded();
        }
    }

    public enum Mode
    {
        WAIT,
        END
    };
}
