/*
 * Pause panel: Show flips its visibility, Restart loads the lobby, and Graphics opens the graphics
 * debugger and flips the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class CBUI_PauseMenu : MonoBehaviour
{    
    public GameObject Wrap;
    public C4_GraphicsSettingDebugger graphic;

    public void Show()
    { Wrap.SetActive(!Wrap.activeSelf);}

    public void Restart(int index)
    {
        CGlobalManager.Lobby.load();
    }

    public void Graphics()
    {
        graphic.Toogle();
        graphic.gameObject.SetActive(true);
        Show();
    }
}
