/*
 * Fades a black sprite in or out over fadeTime. FadeIn and FadeOut reset the timer and set the
 * start and end alpha, and Update moves the color between them until the timer reaches fadeTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CLoadingScreen : MonoBehaviour
{
    public SpriteRenderer BlackScreen;
    private enum State
    {
        FadingOn,
        On,
        FadingOff,
        Off,
    }

    State state;
   
    float timer = 0;
    public float fadeTime = 0.5f;
    private void Awake()
    {
        state = State.Off;
    }

    private float a0 = 0;
    private float a1 = 1f;
    void Update()
    {
        if (!Mathf.Approximately(timer, fadeTime))
        {
            timer += Time.deltaTime;
            if(timer > fadeTime)
            {
                timer = fadeTime;
            }
            // Example: with fadeTime 0.5, after 0.25 seconds the alpha is halfway from a0 to a1.
            BlackScreen.color = Color.Lerp(new Color(0,0,0, a0), new Color(0,0,0, a1), timer / fadeTime);
        }
    }

    public IEnumerator FadeIn()
    {
        // Activated before the fade because Update does not run while the object is inactive.
        gameObject.SetActive(true);
        timer = 0;
        a0 = 0;
        a1 = 1f;
        yield return new WaitForSeconds(fadeTime);
    }

    public IEnumerator FadeOut()
    {
        timer = 0;
        a0 = 1f;
        a1 = 0;
        yield return new WaitForSeconds(fadeTime);
        gameObject.SetActive(false);
    }
}
