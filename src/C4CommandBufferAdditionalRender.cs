using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Registry of extra draws of a renderer with another material (selection outline, character buff
/// overlays) that the scene's battle camera runs through command buffers, one buffer per timing in
/// use. An entry stays until it is removed; callers add and remove each entry once, and each change
/// records that timing's buffer again.
/// </summary>
public class C4CommandBufferAdditionalRender : CSingleton<C4CommandBufferAdditionalRender>
{
    public class AdditionalRender
    {
        public Renderer renderer;
        public Material material;
        /// <summary>
        /// When false only the first sub mesh is drawn.
        /// </summary>
        public bool renderAllSubMeshes;
        /// <summary>
        /// Defaults to the selection outline's timing, after the opaque image effects.
        /// </summary>
        public CameraEvent renderTiming = CameraEvent.AfterImageEffectsOpaque;
    }

    List<AdditionalRender> singlePersistenceAdditionalRenderList = new List<AdditionalRender>();

    Dictionary<CameraEvent, CommandBuffer> commandBuffers = new Dictionary<CameraEvent, CommandBuffer>();
    Camera targetCamera;

    /// <summary>
    /// A new entry with the default timing; it draws nothing until it is added.
    /// </summary>
    public AdditionalRender RequestOneAdditionalRenderInstance()
    {
        return new AdditionalRender();
    }

    public void AddSinglePersistenceAdditionalRender(AdditionalRender additionalRender)
    {
        singlePersistenceAdditionalRenderList.Add(additionalRender);
        RecordCommandBuffer(additionalRender.renderTiming);
    }

    public void RemoveSinglePersistenceAdditionalRender(AdditionalRender additionalRender)
    {
        singlePersistenceAdditionalRenderList.Remove(additionalRender);
        RecordCommandBuffer(additionalRender.renderTiming);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        foreach (AdditionalRender additionalRender in singlePersistenceAdditionalRenderList)
        {
            RecordCommandBuffer(additionalRender.renderTiming);
        }
    }

    /// <summary>
    /// The buffers leave the camera while this is off; OnEnable records them again.
    /// </summary>
    void OnDisable()
    {
        foreach (KeyValuePair<CameraEvent, CommandBuffer> timingBuffer in commandBuffers)
        {
            if (targetCamera)
            {
                targetCamera.RemoveCommandBuffer(timingBuffer.Key, timingBuffer.Value);
            }
        }
        commandBuffers.Clear();
    }

    /// <summary>
    /// Records every entry of the timing into its buffer, on the battle camera (CB_Camera's main
    /// camera) from the first entry on; an entry whose renderer is gone is skipped.
    /// </summary>
    void RecordCommandBuffer(CameraEvent renderTiming)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        if (!targetCamera)
        {
            targetCamera = CSingleton<CB_Camera>.Instance.mainCamera;
        }

        CommandBuffer commandBuffer;
        if (!commandBuffers.TryGetValue(renderTiming, out commandBuffer))
        {
            commandBuffer = new CommandBuffer();
            commandBuffer.name = "C4CommandBufferAdditionalRender " + renderTiming;
            commandBuffers[renderTiming] = commandBuffer;
            targetCamera.AddCommandBuffer(renderTiming, commandBuffer);
        }

        commandBuffer.Clear();
        foreach (AdditionalRender additionalRender in singlePersistenceAdditionalRenderList)
        {
            if (additionalRender.renderTiming != renderTiming || !additionalRender.renderer)
            {
                continue;
            }
            int subMeshCount = additionalRender.renderAllSubMeshes ? additionalRender.renderer.sharedMaterials.Length : 1;
            for (int i = 0; i < subMeshCount; i++)
            {
                commandBuffer.DrawRenderer(additionalRender.renderer, additionalRender.material, i);
            }
        }
    }
}
