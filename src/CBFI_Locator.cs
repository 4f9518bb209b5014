/*
 * Shows a team-coloured marker. Show(true) activates it, plays "Start" and enables only the Blue
 * objects for Player1/Player2, otherwise the Red ones. Show(false) triggers "End" and deactivates
 * the object a second later unless it has been shown again. Start hides it if it was never shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class CBFI_Locator : MonoBehaviour
{
    public GameObject[] RedTeam;
    public GameObject[] BlueTeam;
    public Animator anim;
    bool _show = false;

    void Start()
    {
        if (!_show)
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {

    }

    IEnumerator waitSetDisable()
    {
        yield return new WaitForSeconds(1);
        if (!_show)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show(bool show, EB_Team team)
    {
        _show = show;
        if (show)
        {
            // The pending disable of an earlier hide runs on CB_Coroutine, which this does not
            // stop; it skips the disable once the marker is shown again.
            StopAllCoroutines();
            gameObject.SetActive(true);
            anim.Play("Start");

            for (int i = 0; i < BlueTeam.Length; i++)
            {
                BlueTeam[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < RedTeam.Length; i++)
            {
                RedTeam[i].gameObject.SetActive(false);
            }

            switch (team)
            {
                case EB_Team.Player1:
                case EB_Team.Player2:
                    for (int i = 0; i < BlueTeam.Length; i++)
                    {
                        BlueTeam[i].gameObject.SetActive(true);
                    }
                    break;
                case EB_Team.World:
                case EB_Team.Enemy:
                default:
                    for (int i = 0; i < RedTeam.Length; i++)
                    {
                        RedTeam[i].gameObject.SetActive(true);
                    }
                    break;
            }
        }
        else
        {
            anim.SetTrigger("End");
            CB_Coroutine.StartNewCoroutine(waitSetDisable());
        }
    }
}
