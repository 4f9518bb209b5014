/*
 * Updates a turn notice from world data: it writes the world's time tick into a text view, and
 * sets the animator's Exit flag to true only when the current unit belongs to Player1.
 */
using UnityEngine;

public class CBUI_TurnNotice : MonoBehaviour
{
    [SerializeField] private CUI_TextView tickNumber;

    [SerializeField] private Animator anim;

    // Use this for initialization

    void Start()
    {

    }

    public void Set(CB_WorldData worldData)
	{
        tickNumber.m_text = worldData.TimeTick.ToString();
        // Every team other than Player1 clears Exit, so the flag is rewritten on each call.
        if (worldData.m_currentUnit.m_team == EB_Team.Player1)
        {
            anim.SetBool("Exit", true);
        }
        else
        {
            anim.SetBool("Exit", false);
        }
    }
}
