/*
 * Drives an extra command-buffer render of a character, using a cloned material whose properties
 * are animated over time. When the attach sequence runs, the renderer is taken from the sequence's
 * unit view and registered with the C4CommandBufferAdditionalRender singleton. Each
 * MaterialAnimationDefine then fades its float and color properties in over
 * materialFadeInDuration. When the optional detach sequence runs, the properties fade out, the
 * render is unregistered, and the clone and this GameObject are destroyed. The clone is made in
 * OnEnable, so fade-in and fade-out share it and the source material asset is left untouched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;



[RequireComponent (typeof (CB_AnimationSequence))]
public class CB_AnimationSequence_CharBuffCommandBufferAdditionalRender : MonoBehaviour {
	public Material commandBufferMaterial;
	[Header("Optional")]
	public float materialFadeInDuration=0.5f;
	public float materialFadeOutDuration=0.5f;
	Material commandBufferMaterialClone;

	public bool renderAllSubMeshs = false;

	[SerializeField]
	public List<MaterialAnimationDefine> materialAnimationDefineList;

	public CB_AnimationSequence onAttachSeq;
	public CB_AnimationSequence onDetachSeq;

	[System.Serializable]
	public class MaterialAnimationDefine
    {
		public FadeMode fadeMode;
		public Gradient fadeInColorAnimation;
		public Gradient fadeOutColorAnimation;
		[Header("float")]
		public string material_TargetFloatPropertyName="_Fade";
		public float floatPropertyMultiplier=1;
		public AnimationCurve materialFadeInAnimationCurve=AnimationCurve.EaseInOut(0,0,1,1);
		public AnimationCurve materialFadeOutAnimationCurve=AnimationCurve.EaseInOut(0,1,1,0);
		[Header("color")]
		public string material_TargetColorPropertyName="_Color";

		public void FadeInMaterial(Material mat,float fadeInNormalizedT)
        {
			mat.SetFloat(material_TargetFloatPropertyName, materialFadeInAnimationCurve.Evaluate(fadeInNormalizedT)* floatPropertyMultiplier);
			mat.SetColor(material_TargetColorPropertyName,fadeInColorAnimation.Evaluate(fadeInNormalizedT));
		}
		public void FadeOutMaterial(Material mat, float fadeInNormalizedT)
		{
			mat.SetFloat(material_TargetFloatPropertyName, materialFadeOutAnimationCurve.Evaluate(fadeInNormalizedT) * floatPropertyMultiplier);
			mat.SetColor(material_TargetColorPropertyName, fadeOutColorAnimation.Evaluate(fadeInNormalizedT));
		}
	}
	public enum FadeMode
    {
		FadeInOnly,
		FadeOutOnly,
		FadeInOut,
	}
	// Use this for initialization
	private void OnEnable()
    {
		
		// onAttachSeq is required and is used without a check; only the detach hook is optional,
		// and without it the fade-out and self-destroy never happen.
		onAttachSeq.m_runEvent.Add(goThoughFadeIn);
		if (onDetachSeq) {
			onDetachSeq.m_runEvent.Add(goThoughFadeOut);
		}

		// HideAndDontSave hides the clone and keeps it from being saved or unloaded automatically,
		// so it is destroyed by hand at the end of the fade-out.
		commandBufferMaterialClone = new Material(commandBufferMaterial);
		commandBufferMaterialClone.hideFlags = HideFlags.HideAndDontSave;
	}
	private void OnDisable()
	{
		onAttachSeq.m_runEvent.Remove(goThoughFadeIn);
		if (onDetachSeq) {
			onDetachSeq.m_runEvent.Remove(goThoughFadeOut);
		}
	}
	public void startCommandBufferAnimation(Renderer renderer)
    {
		CB_Coroutine.StartNewCoroutine (startCommandBufferAnimation_Coro( renderer));
	}

	/// <summary>
	/// Determine all state of material after FadeIn
	/// </summary>
	IEnumerator goThoughFadeIn(IB_AnimationSequenceDriver actionAniamtion)
    {
		// The renderer comes from the unit after the attach sequence; the fade is started
		// separately, and this handler returns after one frame rather than waiting for the fade.
		Renderer smr = onAttachSeq.UnitAfter.unitView.reference.rendererComponent;
		startCommandBufferAnimation(smr);
		yield return null;
	}

	/// <summary>
	/// Kept in a field so goThoughFadeOut can unregister the same render instance that the fade-in
	/// registered.
	/// </summary>
	C4CommandBufferAdditionalRender.AdditionalRender newAdditionalRender;
	IEnumerator startCommandBufferAnimation_Coro(Renderer renderer)
	{
		newAdditionalRender = CSingleton<C4CommandBufferAdditionalRender>.Instance.RequestOneAdditionalRenderInstance();
		newAdditionalRender.renderer = renderer;
		newAdditionalRender.material = commandBufferMaterialClone;
		newAdditionalRender.renderAllSubMeshes = renderAllSubMeshs;
		CSingleton<C4CommandBufferAdditionalRender>.Instance.AddSinglePersistenceAdditionalRender(newAdditionalRender);

		var t01=0f;
		// t01 advances by the frame's share of the duration. With 0.5 s at 60 fps it gains about
		// 0.033 per frame, so about 30 frames pass before it reaches 1.
		while(t01<1)
        {
			fadeInAllMaterialPropertyDefined(t01);

			
			t01 += Time.deltaTime / materialFadeInDuration;
			yield return null;
		}
		// The loop exits with t01 at or past 1 without sampling that value, so the end state is
		// set exactly here.
		fadeInAllMaterialPropertyDefined(1);
	}

	/// <summary>
	/// Determine all properity animation when FadeOut
	/// </summary>
	IEnumerator goThoughFadeOut(IB_AnimationSequenceDriver actionAniamtion)
	{
		var t01 = 0f;
		while (t01 < 1)
		{
			fadeOutAllMaterialPropertyDefined(t01);
			t01 += Time.deltaTime / materialFadeOutDuration;
			yield return null;
		}
		fadeOutAllMaterialPropertyDefined(1);
		// One frame passes between unregistering the render and destroying the clone it used.
		CSingleton<C4CommandBufferAdditionalRender>.Instance.RemoveSinglePersistenceAdditionalRender(newAdditionalRender);
		yield return null;

		Destroy(commandBufferMaterialClone);
		commandBufferMaterialClone = null;
		Destroy(gameObject);
	}

	void fadeInAllMaterialPropertyDefined(float t01)
    {
		foreach (var item in materialAnimationDefineList)
		{
			// FadeOutOnly entries are not touched during fade-in, so those properties keep the
			// values the clone copied from the source material.
			if (item.fadeMode == FadeMode.FadeInOnly || item.fadeMode == FadeMode.FadeInOut)
			{
				item.FadeInMaterial(commandBufferMaterialClone, t01);
			}
		}
	}
	void fadeOutAllMaterialPropertyDefined(float t01)
	{
		foreach (var item in materialAnimationDefineList)
		{
			if (item.fadeMode == FadeMode.FadeOutOnly || item.fadeMode == FadeMode.FadeInOut)
			{
				item.FadeOutMaterial(commandBufferMaterialClone, t01);
			}
		}
	}
}
