/*
 * Adds one character-only keyword to the base per-frame material updates, enabling or disabling it
 * on every instance material from a runtime flag.
 */
using UnityEngine;

using Sirenix.OdinInspector;

public class C4_CharGraphicsController : C4_AbstractDynamicRendererGraphicsController
{
    [System.NonSerialized]
    [HeaderAttribute("char only edge rendering setting")]

    public bool shouldReduceCharFaceAreaEdgeOutlineArtifact = false;

    static readonly string _ReduceFaceEdgeLineONString = "reduceFaceEdgeLine_ON";

    protected override void Update()
    {
        // The base pass runs first, so this loop sees the same instance materials that Awake
        // copied.
        base.Update();

        foreach (Material selectedRendererMaterial in rendererMaterialList)
        {
            if (shouldReduceCharFaceAreaEdgeOutlineArtifact)
            {
                selectedRendererMaterial.EnableKeyword(_ReduceFaceEdgeLineONString);
            }
            else
            {
                selectedRendererMaterial.DisableKeyword(_ReduceFaceEdgeLineONString);
            }
        }
    }
}
