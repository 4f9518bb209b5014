/*
 * Each time this component is enabled, it plays its clip through the global manager's audio
 * manager, or logs and skips playback if no manager exists.
 */
using UnityEngine;

public class C4PlaySFXOnEnable : MonoBehaviour
{
    public AudioClip audioToPlay;

    void OnEnable()
    {
        var CGlobalManagerInstance = CGlobalManager.Instance;
        if (!CGlobalManagerInstance)
        {
            Debug.Log("CGlobalManager not found, abort play SFX");
            return;
        }

        CGlobalManagerInstance.AudioManager.PlaySFX(audioToPlay);

    }


}
