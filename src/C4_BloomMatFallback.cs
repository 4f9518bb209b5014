/*
 * Fallback material switcher that falls back whenever the bloom depth renderer reports that no
 * bloom object needs rendering; its two hook overrides only defer to the base.
 */
using UnityEngine;
using UnityEngine.Rendering;


public class C4_BloomMatFallback : C4_MaterialFallback 
{
    C4BloomDepthRTRenderer framework;
    
    protected override bool shouldFallback()
    {
        // Caches the singleton on first use.
        if (!framework)
        {
            framework = CSingleton<C4BloomDepthRTRenderer>.Instance;
        }

        return !framework.final_isAnyBloomObjectRenderingNeeded();
    }    
    
    protected override void additionalActionactionToDoIfRevertOriginal()
    {
        base.additionalActionactionToDoIfRevertOriginal();
    }

    protected override void additionalActionToDoIfFallback()
    {
        base.additionalActionToDoIfFallback();
    }

}
