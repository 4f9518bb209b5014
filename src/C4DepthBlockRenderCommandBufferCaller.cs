using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// The depth block pre-pass: before the opaque pass the main camera (the post-process manager's)
/// draws the chosen renderers with the framework's depth-only shader through a command buffer, so
/// whatever stands behind them is rejected early. The choice is set from the misc quality preset
/// and the character settings dropdown and read back by the dropdown. Units come and go, so the
/// buffer is recorded again each frame; with None it leaves the camera.
/// </summary>
public class C4DepthBlockRenderCommandBufferCaller : CSingleton<C4DepthBlockRenderCommandBufferCaller>
{
    /// <summary>
    /// The dropdown casts its index straight to this enum, so its options follow this order. None
    /// comes first, so a preset that leaves the field unset renders no depth block.
    /// CharacterOnly blocks with the characters, All with the weapons too (every renderer a
    /// dynamic renderer graphics controller drives).
    /// </summary>
    public enum DepthBlockRenderOption
    {
        None,
        CharacterOnly,
        All,
    }

    DepthBlockRenderOption m_DepthBlockRenderChoice = DepthBlockRenderOption.None;
    public DepthBlockRenderOption DepthBlockRenderChoice
    {
        get
        {
            return m_DepthBlockRenderChoice;
        }
        set
        {
            m_DepthBlockRenderChoice = value;
        }
    }

    const CameraEvent depthBlockRenderTiming = CameraEvent.BeforeForwardOpaque;

    CommandBuffer commandBuffer;
    Camera targetCamera;
    Material depthOnlyMaterial;

    void LateUpdate()
    {
        if (m_DepthBlockRenderChoice == DepthBlockRenderOption.None)
        {
            RemoveCommandBuffer();
            return;
        }

        if (commandBuffer == null)
        {
            C4_PostProcessManager postProcessManager = CSingleton<C4_PostProcessManager>.Instance;
            targetCamera = postProcessManager.GetComponent<Camera>();
            if (!depthOnlyMaterial)
            {
                depthOnlyMaterial = new Material(postProcessManager.postprocesFrameworkScript.ZPrePass_DepthOnly_ReplacementShader);
            }
            commandBuffer = new CommandBuffer();
            commandBuffer.name = "C4DepthBlockRender";
            targetCamera.AddCommandBuffer(depthBlockRenderTiming, commandBuffer);
        }

        commandBuffer.Clear();
        foreach (C4_AbstractDynamicRendererGraphicsController controller in FindObjectsOfType<C4_AbstractDynamicRendererGraphicsController>())
        {
            if (!controller.isActiveAndEnabled ||
                (m_DepthBlockRenderChoice == DepthBlockRenderOption.CharacterOnly && !(controller is C4_CharGraphicsController)))
            {
                continue;
            }
            // The renderer the controller drives, found as the controller finds it.
            Renderer blockRenderer = controller.GetComponentInChildren<SkinnedMeshRenderer>();
            if (!blockRenderer)
            {
                blockRenderer = controller.GetComponentInChildren<MeshRenderer>();
            }
            if (!blockRenderer || !blockRenderer.enabled)
            {
                continue;
            }
            for (int i = 0; i < blockRenderer.sharedMaterials.Length; i++)
            {
                commandBuffer.DrawRenderer(blockRenderer, depthOnlyMaterial, i);
            }
        }
    }

    void OnDisable()
    {
        RemoveCommandBuffer();
    }

    void RemoveCommandBuffer()
    {
        if (commandBuffer == null)
        {
            return;
        }
        if (targetCamera)
        {
            targetCamera.RemoveCommandBuffer(depthBlockRenderTiming, commandBuffer);
        }
        commandBuffer = null;
    }
}
