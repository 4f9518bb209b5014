/*
 * Abstract component whose Update compares the subclass's shouldFallback() answer with whether the
 * fallback is already applied. When they differ, it switches the target renderer to a whole
 * fallback material or a fallback shader, or back to the original. The original material and
 * shader are captured lazily on the first Update, before any switch. A switch happens only on a
 * change of state, so each virtual hook runs once per transition, right after the renderer
 * changes.
 */
using System;
using UnityEngine;

public abstract class C4_MaterialFallback : MonoBehaviour
{
	public enum FallbackMode{
		WholeMaterial,
		SwitchShaderOnly,
	}

	public FallbackMode fallbackMode = FallbackMode.SwitchShaderOnly;

	[Header("Important, must assign if FallbackMode = SwitchShaderOnly")]
	public Shader fallbackShader;

	[Header("Important, must assign if FallbackMode = WholeMaterial")]
	public Material fallbackMaterial;

	[Space(10)]
	[Header("will try to find in same transform if null")]
	public Renderer targetRenderer;

	protected Shader originalShader;
	protected Material originalMaterial;

	protected abstract bool shouldFallback();
	
	virtual protected void additionalActionToDoIfFallback(){}
	virtual protected void additionalActionactionToDoIfRevertOriginal(){}
	bool isCurrentlyUsingFallback;
	
	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset, so targetRenderer is
	/// filled in the Inspector before play.
	/// </summary>
	protected void Reset(){
		init();
	}
	protected void Start(){
		init();
	}
	protected void init(){
		if(!targetRenderer){
			targetRenderer = GetComponent<Renderer>();	
		}
	}
	protected void Update(){
		
		if(!targetRenderer){
			targetRenderer = GetComponent<Renderer>();	
		}
		if(!originalMaterial){
			// Reading Renderer.material gives this renderer its own material instance, so a later
			// shader swap in SwitchShaderOnly mode touches only this renderer.
			originalMaterial = targetRenderer.material;
		}
		
		if(!originalShader){
			originalShader = targetRenderer.material.shader;
		}
		
		
		
		// The flag is set before the hook runs, so a hook sees the state it is reacting to.
		if(shouldFallback() && isCurrentlyUsingFallback == false){
			switch (fallbackMode)
			{
				case FallbackMode.WholeMaterial:
					targetRenderer.material = fallbackMaterial;
					break;
				case FallbackMode.SwitchShaderOnly:
					if(targetRenderer.material.shader != fallbackShader)
					{
						targetRenderer.material.shader = fallbackShader;
					}
					break;
				default:
					throw new System.ArgumentOutOfRangeException("fallbackMode");
			}
			isCurrentlyUsingFallback = true;
			
			additionalActionToDoIfFallback();
		}else if (!shouldFallback() && isCurrentlyUsingFallback == true){
			switch (fallbackMode)
			{
				case FallbackMode.WholeMaterial:
					targetRenderer.material = originalMaterial;
					break;
				case FallbackMode.SwitchShaderOnly:
					if(targetRenderer.material.shader != originalShader){
						targetRenderer.material.shader = originalShader;
					}
					break;
				default:
					throw new System.ArgumentOutOfRangeException("fallbackMode");
			}
			isCurrentlyUsingFallback = false;
			
			additionalActionactionToDoIfRevertOriginal();
		}
	}
}
