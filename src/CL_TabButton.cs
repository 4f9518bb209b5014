/*
 * A two-state tab button. SetState shows either the On or the Off object, and presses are
 * forwarded through OnPressed with the current state.
 */
using UnityEngine;

public class CL_TabButton : MonoBehaviour
{
    public delegate void OnTabButtonEvent( CL_TabButton tab, bool stateOn );

    public CUI_Button button;
    public GameObject On;
    public GameObject Off;

    public OnTabButtonEvent OnPressed;

    public bool StateOn;

    void Start()
    {
        button.OnPressed += ( btn ) =>
        {
            // Reports the state as it was before the press; the button never toggles itself, so
            // the handler must call SetState.
            if ( OnPressed != null ) OnPressed( this, StateOn );
        };
    }

    public void SetState( bool on )
    {
        StateOn = on;
        if ( StateOn )
        {
            On.SetActive( true );
            Off.SetActive( false );
        }
        else
        {
            On.SetActive( false );
            Off.SetActive( true );
        }
    }
}
