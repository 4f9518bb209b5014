/*
 * Swaps this object's rendering to a fallback while the global shader keyword "MainRTCopyExist" is
 * off, and back when it is on, through the base class's Update. On each switch it moves the
 * GameObject between its starting layer and the NeedScreenRenderTexture layer, then asks the
 * required C4RelyPreDataRenderer to rebuild.
 */
using UnityEngine;
using CALDAREX;

[RequireComponent(typeof(C4RelyPreDataRenderer))]
public class C4_EffectEnableDisableNeedRTCopy : C4_MaterialFallback {

	C4RelyPreDataRenderer relyPreDataRenderer;

	int NeedScreenRenderTexture_Layer;
	int Default_Layer;

	void Awake(){
		NeedScreenRenderTexture_Layer = (int)(C4ProjectLayerStringUtil.GetLayer(C4ProjectLayerStringUtil.LayerInProject.NeedScreenRenderTexture));
		// Read in Awake, before any swap can change the layer, so it holds the layer the object
		// started with.
		Default_Layer = gameObject.layer;
		relyPreDataRenderer = GetComponent<C4RelyPreDataRenderer>();
	}

	protected override bool shouldFallback(){
		return !Shader.IsKeywordEnabled("MainRTCopyExist");
	}
	protected override void additionalActionToDoIfFallback(){
		if(targetRenderer.gameObject.layer != Default_Layer){
			gameObject.layer = Default_Layer;
		}
		relyPreDataRenderer.RuntimeFullUpdateAll();
	}
	
	protected override void additionalActionactionToDoIfRevertOriginal(){
		if(targetRenderer.gameObject.layer != NeedScreenRenderTexture_Layer){
			gameObject.layer = NeedScreenRenderTexture_Layer;
		}
		relyPreDataRenderer.RuntimeFullUpdateAll();
	}
}
