/*
 * Turns each LayerInProject value into the Unity layer whose name it stands for, looked up by
 * string on every call.
 */
using UnityEngine;

public class C4ProjectLayerStringUtil 
{
    /// <summary>
    /// Adding a member also needs a layer of the same name in the project's layer settings and a
    /// case in GetLayer, or the lookup gives -1 or throws.
    /// </summary>
    public enum LayerInProject
    {
        Default,
        UI,
        NeedScreenRenderTexture,
        ContributeToBloomBufferOnly,
        ContributeToPlanarReflectionBufferAlso_StandardReplacement,
        ContributeToPlanarReflectionBufferOnly,
        ContributeToPlanarReflectionBufferAlso_DirectReRender,
        UI3D,
        Loading,
        BattleVictory
    }

    /// <summary>
    /// NameToLayer returns a layer index, and the implicit int-to-LayerMask conversion keeps that
    /// index as the mask value: a layer at index 8 comes back with value 8, not the bit value 256.
    /// A name missing from the project's layers gives -1.
    /// </summary>
    public static LayerMask GetLayer(LayerInProject targetLayer)
    {
        switch (targetLayer)
        {
            case LayerInProject.Default:
                return LayerMask.NameToLayer("Default");
            case LayerInProject.UI:
                return LayerMask.NameToLayer("UI");
            case LayerInProject.NeedScreenRenderTexture:
                return LayerMask.NameToLayer("NeedScreenRenderTexture");
            case LayerInProject.ContributeToBloomBufferOnly:
                return LayerMask.NameToLayer("ContributeToBloomBufferOnly");
            case LayerInProject.ContributeToPlanarReflectionBufferAlso_StandardReplacement:
                return LayerMask.NameToLayer("ContributeToPlanarReflectionBufferAlso_StandardReplacement");
            case LayerInProject.ContributeToPlanarReflectionBufferOnly:
                return LayerMask.NameToLayer("ContributeToPlanarReflectionBufferOnly");
            case LayerInProject.ContributeToPlanarReflectionBufferAlso_DirectReRender:
                return LayerMask.NameToLayer("ContributeToPlanarReflectionBufferAlso_DirectReRender");
            // This layer name, "3DUI", begins with a digit, which a C# identifier cannot do, so
            // the enum member is named UI3D instead.
            case LayerInProject.UI3D:
                return LayerMask.NameToLayer("3DUI");
            case LayerInProject.Loading:
                return LayerMask.NameToLayer("Loading");
            case LayerInProject.BattleVictory:
                return LayerMask.NameToLayer("BattleVictory");
        }
        // Reached only by values outside the enum, such as an int cast to LayerInProject.
        throw new System.ArgumentOutOfRangeException("targetLayer");
    }
}
