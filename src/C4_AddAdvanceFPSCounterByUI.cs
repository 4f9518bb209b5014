/*
 * Lets a UI event add the Advanced FPS Counter to the current scene.
 */
using UnityEngine;


public class C4_AddAdvanceFPSCounterByUI : MonoBehaviour
{
public void AddAdvanceFPSCounterToScene ()
{
CodeStage.AdvancedFPSCounter.AFPSCounter.AddToScene ();
}
}
