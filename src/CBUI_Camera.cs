using UnityEngine;

/// <summary>
/// BattleUI 摄像机
/// </summary>
public class CBUI_Camera : CSingleton<CBUI_Camera>
{

    public Camera mainCamera;

    // Update is called once per frame
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            mainCamera.enabled = !mainCamera.enabled;
        }
    }
}
