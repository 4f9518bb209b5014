/*
 * Singleton, running in edit mode too, that holds character rendering settings and turns them into
 * shader state. Every Update maps the outline flag and shadow type to a maximumLOD value for both
 * character shaders. In the same pass it raises onSetCircularAlphaPlaneShadow with whether
 * circular plane shadows are active. Setting the LUT texture or percentage rebuilds or releases a
 * global 3D LUT and its keyword.
 */
using System;
using UnityEngine;
using CALDAREX;

namespace CALDAREX
{
	[ExecuteInEditMode]
	public class C4_CharGraphicsManager: CSingleton<C4_CharGraphicsManager>{

		////management
		public enum ShadowType{
			None,
			CircularAlphaPlane,
			VertexPlanarStencil,
		}
		
		/// <summary>
		/// The setter raises no event; a change takes effect at the next Update, when the LOD is
		/// recalculated.
		/// </summary>
		ShadowType m_ShadowType = ShadowType.CircularAlphaPlane;
		public ShadowType CurrentShadowType{
			get{
				return m_ShadowType;
			}
			set{
				m_ShadowType = value;
			}
		}

		public event Action<bool> onSetCircularAlphaPlaneShadow;


		
		bool m_RenderOutline = true;
		public bool RenderOutline{
			get{
				return m_RenderOutline;
			}
			set{
				m_RenderOutline = value;
			}
		}

		//spring bone
		public event Action OnEnableSpringBoneChanges;
		[System.NonSerialized]
		bool enableSpringBones = true;
		public bool EnableSpringBones{
			get{
				return enableSpringBones;
			}
			set{
				// The field changes before subscribers are notified, so a handler reading
				// EnableSpringBones sees the new value.
				if(enableSpringBones!=value){
					enableSpringBones = value;
					if(OnEnableSpringBoneChanges != null){
						OnEnableSpringBoneChanges.Invoke();
					}
				}
			}
		}



        void Start(){
			// Shader.Find by name is used only when nothing was assigned in the Inspector; Update
			// writes to both shaders.
			if(CharacterStandard == null){
				CharacterStandard = Shader.Find("IxriTro/_WeaponStoreCore/Character/Standard(+Outline+Shadow)");
			}
			
			if(ChacterSelectionOutline == null){
				ChacterSelectionOutline = Shader.Find("Hidden/IxriTro/ScriptingUse/CharacterStandard(+Outline+Shadow)+SelectionEdge");
			}
		}

		[System.NonSerialized]
		public bool enableCharLOD = true;
		void Update(){
			
			// Recalculated every frame, so onSetCircularAlphaPlaneShadow subscribers are invoked
			// every frame, not only when settings change.
			int newCalculatedLOD = calculateCharacterShaderLOD();
			CharacterStandard.maximumLOD =  newCalculatedLOD;
			ChacterSelectionOutline.maximumLOD = newCalculatedLOD;
		}


		void sendNoticeToAllCircularPlaneShadowSubscribe(bool shouldEnable){
			if(onSetCircularAlphaPlaneShadow != null){
				onSetCircularAlphaPlaneShadow(m_ShadowType == ShadowType.CircularAlphaPlane);
			}
		}

		/// <summary>
		/// Outline adds 100 within each pair: VertexPlanarStencil gives 500/400, CircularAlphaPlane
		/// and None give 300/200. For example, no outline with CircularAlphaPlane gives 200.
		/// Subshaders whose LOD is above a shader's maximumLOD are not used.
		/// </summary>
		int calculateCharacterShaderLOD(){
			if(RenderOutline && m_ShadowType == ShadowType.VertexPlanarStencil){
				sendNoticeToAllCircularPlaneShadowSubscribe(false);
				return 500;
			}
			if(!RenderOutline && m_ShadowType == ShadowType.VertexPlanarStencil){
				sendNoticeToAllCircularPlaneShadowSubscribe(false);
				return 400;
			}

			if(RenderOutline && m_ShadowType == ShadowType.CircularAlphaPlane){
				sendNoticeToAllCircularPlaneShadowSubscribe(true);
				return 300;
			}
			if(!RenderOutline && m_ShadowType == ShadowType.CircularAlphaPlane){
				sendNoticeToAllCircularPlaneShadowSubscribe(true);
				return 200;
			}
			
			if(RenderOutline && m_ShadowType == ShadowType.None){
				sendNoticeToAllCircularPlaneShadowSubscribe(false);
				return 300;
			}
			if(!RenderOutline && m_ShadowType == ShadowType.None){
				sendNoticeToAllCircularPlaneShadowSubscribe(false);
				return 200;
			}

			// Reached only when m_ShadowType holds a value outside the three enum members.
			Debug.LogError("Character shader LOD, unexpected code reached.");
			return -1;
		}


        public Shader CharacterStandard;

        public Shader ChacterSelectionOutline;



		

		
		float _charShaderBaseColorLutUsePercentage = 0;
		Texture2D _charShaderBaseColorLut = null;
		/// <summary>
		/// Write-only; each set rechecks both stored values, so texture and percentage may be set
		/// in either order.
		/// </summary>
		public float CharShaderBaseColorLutUsePercentage{
			set{
				_charShaderBaseColorLutUsePercentage = value;
				UpdateEnviShaderBaseColorLut();
			}
		}
		public Texture2D CharShaderBaseColorLut{
			set{
				_charShaderBaseColorLut = value;
				UpdateEnviShaderBaseColorLut();
			}
		}
		void UpdateEnviShaderBaseColorLut(){
			// Released when there is no texture, the percentage is zero or negative, or the device
			// lacks 3D texture support. For example, a texture at 0.5 on supported hardware is
			// rebuilt.
			if(!_charShaderBaseColorLut || _charShaderBaseColorLutUsePercentage <= 0 || !SystemInfo.supports3DTextures ){
				ReleaseCharShaderBaseColorLut();
			}else{
				RecreateCharShaderBaseColorLut();
			}
		}
		Texture3D convertedCharSurfaceColor3DLutTex;
		void RecreateCharShaderBaseColorLut(){
			// Convert fills or replaces the cached Texture3D through ref; the scale and offset
			// below are computed from that result.
			C4_3DLUTUtil.Convert(_charShaderBaseColorLut, ref convertedCharSurfaceColor3DLutTex,
				CSingleton<C4_3DLUTResources>.Instance.Identity3DLutTex,
				_charShaderBaseColorLutUsePercentage);
			
			Shader.SetGlobalFloat("_GlobalCharSurface3DLutTex_Scale",C4_3DLUTUtil.Calculate3DLutScale(convertedCharSurfaceColor3DLutTex));
			Shader.SetGlobalFloat("_GlobalCharSurface3DLutTex_Offset",C4_3DLUTUtil.Calculate3DLutOffset(convertedCharSurfaceColor3DLutTex));
			Shader.SetGlobalTexture("_GlobalCharSurface3DLutTex",convertedCharSurfaceColor3DLutTex);
			// The keyword is enabled only after the texture and its parameters are set globally.
			Shader.EnableKeyword("globalCharSurface3DLutColorCorrect_ON");
		}
		void ReleaseCharShaderBaseColorLut(){
			
			// The source texture is kept, so the LUT is built whichever of texture and percentage
			// is set last.
			if(convertedCharSurfaceColor3DLutTex){
				// DestroyImmediate is used because this class also runs in edit mode, where
				// Destroy is not allowed.
				DestroyImmediate(convertedCharSurfaceColor3DLutTex);
			}
			convertedCharSurfaceColor3DLutTex = null;
			Shader.DisableKeyword("globalCharSurface3DLutColorCorrect_ON");
		}
	}
}
