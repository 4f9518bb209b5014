/*
 * Flips the active state of each listed object, either from an on-screen button or through a call
 * to Toogle.
 */
using UnityEngine;

public class C4_GraphicsSettingDebugger : MonoBehaviour
{
public GameObject[] enableList;

public bool show = true;

void OnGUI ()
{
if (!show)
return;

// The 150x50 button sits 10 pixels from the right edge and 100 pixels from the top.
if (GUI.Button (new Rect (Screen.width - 160, 100, 150, 50), "Graphics Debugger")) {
foreach (var each in enableList) {
each.SetActive (!each.activeSelf);
}
}
}

public void Toogle ()
{
foreach (var each in enableList) {
each.SetActive (!each.activeSelf);
}
}
}
