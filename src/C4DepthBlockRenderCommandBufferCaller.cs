using UnityEngine;

/// <summary>
/// Holds the graphics setting for the depth block pre-pass issued through a command buffer. The
/// choice is set from the misc quality preset and the character settings dropdown and read back by
/// the dropdown; this keeps the choice only and builds no command buffer.
/// </summary>
public class C4DepthBlockRenderCommandBufferCaller : CSingleton<C4DepthBlockRenderCommandBufferCaller>
{
    /// <summary>
    /// The dropdown casts its index straight to this enum, so its options follow this order. None
    /// comes first, so a preset that leaves the field unset renders no depth block.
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
}
