/*
 * Applies or removes a replacement shader on a target camera every frame, in edit mode too. It
 * falls back to the main camera when no target is set. Disabling the component resets the camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class C4_RenderWithReplacementShader : MonoBehaviour {

    public Shader ReplacementShader;
    public Camera targetCamera;

    [Space(10)]
    public bool shouldUseSpecificReplaceMentTag;
    public bool shouldUseReplacementShader = true;
    [Tooltip("In SubShader's Tags{}, \"RenderType\"")]
    public string replacementTag = "RenderType";

    /// <summary>
    /// Reapplied every frame, so changes to the fields or to SetEnableReplacementShader take effect
    /// on the next frame.
    /// </summary>
    void Update()
    {
        SetCameraRenderWithReplacementShader(shouldUseReplacementShader);
    }

    void OnDisable()
    {
        SetCameraRenderWithReplacementShader(false);
    }

    public void SetEnableReplacementShader(bool shouldEnable)
    {
        shouldUseReplacementShader = shouldEnable;
    }

    void SetCameraRenderWithReplacementShader(bool shouldEnable)
    {
        if(targetCamera == null)
        {
            targetCamera = Camera.main;
        }

        if(targetCamera == null)
        {
            return;
        }

        if (shouldEnable)
        {
            // A null tag makes Unity replace every object's shader; with a tag, only subshaders
            // whose tag value matches are used.
            targetCamera.SetReplacementShader(ReplacementShader, shouldUseSpecificReplaceMentTag ? replacementTag : null);
        }
        else
        {
            targetCamera.ResetReplacementShader();
        }
    }
}
