/*
 * Slides the team formation control board in or out through a lazily built animator controller
 * using the "Play" state and "Speed" parameter. Showing uses direction -1, or location 0 when anim
 * is false, and hiding uses 1.
 */
using UnityEngine;

public class CL_TeamFormation_ControlBoard : MonoBehaviour
{
    public Animator Animator;
    private CUI_AnimatorController _anim;
    private CUI_AnimatorController animControl
    {
        get
        {
            if ( _anim == null ) _anim = new CUI_AnimatorController( Animator, 0, "Speed", "Play" );
            return _anim;
        }
    }

    public void Show( bool show, bool anim )
    {
        if ( show )
        {
            if ( anim ) animControl.Play( -1 );
            else animControl.SetLocation( 0 );
        }
        else
        {
            if ( anim ) animControl.Play( 1 );
            else animControl.SetLocation( 1 );
        }
    }
}
