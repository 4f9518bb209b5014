/*
 * Turns off planar reflection once the lobby's bottom menu has stayed open longer than
 * expectedMenuOpenDuration, and turns it back on as soon as the menu closes. Each frame it
 * compares the menu's open state with the previous frame's to catch the moments of opening and
 * closing.
 */
using UnityEngine;

public class C4LobbyDisablePlanarReflectionWhenMenuFullyOpen : MonoBehaviour
{
    bool lastCache_IsOpened;
    bool isGoingToDisablePlanar;
    float timerFromStartOpenFrame;
    public float expectedMenuOpenDuration = 0.5f;
    // Update is called once per frame
    void Update()
    {
        if (!CSingleton<CL_BottomMenu>.Instance)
        {
            return;
        }

        // Opening starts the timer; with the default 0.5, reflection is switched off on the first
        // frame after half a second open.
        if (!lastCache_IsOpened && CSingleton<CL_BottomMenu>.Instance.IsOpened)
        {
            this.isGoingToDisablePlanar = true;
        }

        if (lastCache_IsOpened && !CSingleton<CL_BottomMenu>.Instance.IsOpened)
        {
            this.isGoingToDisablePlanar = false;
            this.timerFromStartOpenFrame = 0;
        }

        if (isGoingToDisablePlanar)
        {
            this.timerFromStartOpenFrame += Time.deltaTime;
        }
        // The reflection flag is written every frame, not only when the state changes.
        if (this.timerFromStartOpenFrame > expectedMenuOpenDuration)
        {
            CSingleton<C4PlanarReflectionRender>.Instance.sceneNeedPlanarReflection = false;
        }
        else
        {
            CSingleton<C4PlanarReflectionRender>.Instance.sceneNeedPlanarReflection = true;
        }

        lastCache_IsOpened = CSingleton<CL_BottomMenu>.Instance.IsOpened;
    }
}
