/*
 * Slides the end-turn panel open or closed and plays its smoke effect. Each enable builds a new
 * animator controller and snaps the panel closed; Show records the state in IsShowed and either
 * plays or jumps, with -1 or 0 meaning shown and 1 hidden.
 */
using UnityEngine;

public class CBUI_EndTurnPanel : MonoBehaviour
{
    public Animator anim;
    private CUI_AnimatorController animatorcontroller;
    public ParticleSystem EndTurnSmokeEffect;

    void OnEnable()
    {
        animatorcontroller = new CUI_AnimatorController(anim, 0, "Speed", "Open");
        Show(false, false);
    }

    private bool IsShowed;

    public void Show(bool show, bool animated)
    {
        IsShowed = show;
        if (animated)
        {
            if (IsShowed)
            {
                animatorcontroller.Play(-1);
            }
            else
            {
                animatorcontroller.Play(1);
            }
        }
        else
        {
            if (IsShowed)
            {
                animatorcontroller.SetLocation(0);
            }
            else
            {
                animatorcontroller.SetLocation(1);
            }
        }
    }
    
    public void ANIM_PlayEndTurnSmokeEffect()
    {
        EndTurnSmokeEffect.Play(true);
    }
}
