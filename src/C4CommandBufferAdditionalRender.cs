using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Registry of extra draws of a renderer with another material (selection outline, character buff
/// overlays) that the cameras add through command buffers at each entry's timing. An entry stays
/// until it is removed; callers add and remove each entry once.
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
    }

    public void RemoveSinglePersistenceAdditionalRender(AdditionalRender additionalRender)
    {
        singlePersistenceAdditionalRenderList.Remove(additionalRender);
    }
}
