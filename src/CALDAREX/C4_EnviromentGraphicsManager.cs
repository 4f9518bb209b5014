/*
 * Singleton that, every Update and also in edit mode, finds the environment shaders if unassigned
 * and pushes its settings into global shader state. It covers maximumLOD from ShaderOption and the
 * outline flag, tint, dynamic shadow color, textured shadow, light probes, fog with zoom-based
 * extension, and a pulsing circular tint. Keywords go through ToggleGlobalKeyword. Most fields are
 * NonSerialized, so they start from their initializers and are changed by other code at runtime.
 * The LUT setters build or release a global 3D surface LUT.
 */
using System;
using UnityEngine;
using CALDAREX;
namespace CALDAREX{
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class C4_EnviromentGraphicsManager : CSingleton<C4_EnviromentGraphicsManager>
	{

		////management
		[System.NonSerialized]
		public bool globalShouldTintBaseOnTarget2DCircle;
		
		[System.NonSerialized]
		public Vector3 TintBaseOnTarget2DCircle_CenterPos;
		[System.NonSerialized]
		public float TintBaseOnTarget2DCircle_MinRadius;
		[System.NonSerialized]
		public float TintBaseOnTarget2DCircle_MaxRadius = 1;	
		[System.NonSerialized]
		public Color TintBaseOnTarget2DCircle_MulColor = Color.gray;
		



		public Shader EnviromentStandardShader;
		public Shader EnviromentStandardShaderWithEdge;
	
		[Space(10)]
		[System.NonSerialized]
		public bool RenderEnviromentOutline = true;

		/// <summary>
		/// Property IDs are computed once per type, so the per-frame calls skip string lookups.
		/// </summary>
		static readonly int _GlobalEnviTintColor = Shader.PropertyToID("_GlobalEnviTintColor");
		
		
		[System.NonSerialized]
		public Color globalSystemEnviTintColor = Color.white;
		[System.NonSerialized]
		public Color globalEffectEnviTintColor = Color.white;
		
		
		static readonly string globalTintColor_ON = "globalTintColor_ON";
		
		static readonly int _GlobalDynamicShadowColor = Shader.PropertyToID("_GlobalDynamicShadowColor");
		[System.NonSerialized]
		[Tooltip("character's shadow color, use alpha to control shadow strength")]
		public Color globalDynamicShadowColor = new Color(72 / 255f, 78 / 255f, 137 / 255f, 144 / 255f);
		
		static readonly string globalUseBakedLightMap_ON = "globalUseBakedLightMap_ON";
		
		static readonly string globalLightProbes_ON = "globalLightProbes_ON";
		[System.NonSerialized]
		[Range(0,1)]
		public float globalLightProbeStrength = 0.5f;

		static readonly int _GlobalFogColor = Shader.PropertyToID("_GlobalFogColor");
		[System.NonSerialized]
		public Color globalFogColor = Color.gray;
		
		
		static readonly int _GlobalFogStart = Shader.PropertyToID("_GlobalFogStart");
		[System.NonSerialized]
		public float globalFogStart = 7;
		
		[System.NonSerialized]
		public float globalFogEnd = 11;

		[System.NonSerialized]
		public bool shouldExtendFogEndIfCameraZoomOut = true;
		
		[System.NonSerialized]
		[Range(0,1)]
		public float zoomLevelThresholdToStartExtendFogEnd = 0f;

		[System.NonSerialized]
		[Range(1,40)]
		public float totalExtendFogEndAmountIfCameraFullyZoomOut = 20;



		
		static readonly int _GlobalFogParamFinalMul = Shader.PropertyToID("_GlobalFogParamFinalMul");
		
		static readonly int _GlobalTexturedShadowTextureScaleX = Shader.PropertyToID("_GlobalTexturedShadowTextureScaleX");
		[System.NonSerialized]
		public float globalTexturedShadowTextureScaleX = 1;
		
		static readonly int _GlobalTexturedShadowTextureScaleY = Shader.PropertyToID("_GlobalTexturedShadowTextureScaleY");
		[System.NonSerialized]
		public float globalTexturedShadowTextureScaleY = 1;
		
		[System.NonSerialized]
		public float globalTextureShadowTilingMultipier = 10;
		
		static readonly string globalUseTexturedShadow_ON = "globalUseTexturedShadow_ON";
		
		static readonly int _GlobalTexturedShadowLerpOffset = Shader.PropertyToID("_GlobalTexturedShadowLerpOffset");
		[Range(-1,1)]
		[System.NonSerialized]
		public float globalTexturedShadowLerpOffset;
		public Texture2D globalTexturedShadowTexture;



		[Space(10)]
		[System.NonSerialized]
		public bool useTexturedShadow = true;

		static readonly int _GloabalTexturedShadowTexture = Shader.PropertyToID("_GloabalTexturedShadowTexture");

		
		static readonly int _GloabalLightProbeUsePercentage = Shader.PropertyToID("_GloabalLightProbeUsePercentage");
		static readonly string globalFog_ON = "globalFog_ON";
		
		static readonly string globalDirectionalPlanerProjection_ON = "globalDirectionalPlanerProjection_ON";
		static readonly int _GlobalDirectionalLightDir = Shader.PropertyToID("_GlobalDirectionalLightDir");





		public enum ShaderOption{
			Normal,
			ForcedOnlyLightmap,
			ForcedOnlyUnlit,
		}
		[Space(10)]
		[System.NonSerialized]
		public ShaderOption _ShaderOption;
		
		float _enviShaderBaseColorLutUsePercentage = 0;
		Texture2D _enviShaderBaseColorLut = null;
		public float EnviShaderBaseColorLutUsePercentage{
			set{
				_enviShaderBaseColorLutUsePercentage = value;
				UpdateEnviShaderBaseColorLut();
			}
		}
		public Texture2D EnviShaderBaseColorLut{
			set{
				_enviShaderBaseColorLut = value;
				UpdateEnviShaderBaseColorLut();
			}
		}
		void UpdateEnviShaderBaseColorLut(){
			if(!_enviShaderBaseColorLut || _enviShaderBaseColorLutUsePercentage <= 0 || !SystemInfo.supports3DTextures ){
				ReleaseEnviShaderBaseColorLut();
			}else{
				RecreateEnviShaderBaseColorLut();
			}
		}
		Texture3D convertedEnviSurfaceColor3DLutTex;
		void RecreateEnviShaderBaseColorLut(){
			C4_3DLUTUtil.Convert(_enviShaderBaseColorLut, ref convertedEnviSurfaceColor3DLutTex,
				CSingleton<C4_3DLUTResources>.Instance.Identity3DLutTex,
				_enviShaderBaseColorLutUsePercentage);
			
			Shader.SetGlobalFloat("_GlobalEnviSurface3DLutTex_Scale",C4_3DLUTUtil.Calculate3DLutScale(convertedEnviSurfaceColor3DLutTex));
			Shader.SetGlobalFloat("_GlobalEnviSurface3DLutTex_Offset",C4_3DLUTUtil.Calculate3DLutOffset(convertedEnviSurfaceColor3DLutTex));
			Shader.SetGlobalTexture("_GlobalEnviSurface3DLutTex",convertedEnviSurfaceColor3DLutTex);
			ToggleGlobalKeyword("globalEnviSurface3DLutColorCorrect_ON",true);
		}
		void ReleaseEnviShaderBaseColorLut(){
			
			if(convertedEnviSurfaceColor3DLutTex){
				DestroyImmediate(convertedEnviSurfaceColor3DLutTex);
			}
			convertedEnviSurfaceColor3DLutTex = null;
			ToggleGlobalKeyword("globalEnviSurface3DLutColorCorrect_ON",false);
		}





		bool LightMapBakeCheckedAlready = false;
		bool isLightMapBakedCache = false;
		bool IsLightMapBaked{
			get{
				if(!LightMapBakeCheckedAlready){
					isLightMapBakedCache = LightmapSettings.lightmaps.Length > 0 ;
					LightMapBakeCheckedAlready = true;
				}
				return isLightMapBakedCache;
			}
		}

		/// <summary>
		/// Checked on every read; a missing probe set counts as not baked.
		/// </summary>
		bool IsLightProbesBaked{
			get{
				if(LightmapSettings.lightProbes == null){
					return false;
				}
				return LightmapSettings.lightProbes.count > 0;
			}
		}

		void Awake()
		{

		}

		void Update()
		{
			// SetGlobalShaderUniformVariable writes maximumLOD on both shaders, so they are
			// resolved first each frame if still unassigned.
			if(EnviromentStandardShader == null){
				EnviromentStandardShader = Shader.Find("IxriTro/_WeaponStoreCore/Enviroment/Standard");
			}
			if(EnviromentStandardShaderWithEdge == null){
				EnviromentStandardShaderWithEdge = Shader.Find("IxriTro/_WeaponStoreCore/Enviroment/Standard(+Outline)");
			}
			
			
			SetGlobalShaderUniformVariable();
		}

		public void SetGlobalShaderUniformVariable()
		{
			
			// Both shaders always get the same limit: Normal gives 500 with outline or 300
			// without, ForcedOnlyLightmap gives 100, and ForcedOnlyUnlit gives 0.
			switch(_ShaderOption){
				case ShaderOption.Normal:
					if (RenderEnviromentOutline) {
						EnviromentStandardShader.maximumLOD = 500;
						EnviromentStandardShaderWithEdge.maximumLOD = 500;
					}else{
						EnviromentStandardShader.maximumLOD = 300;
						EnviromentStandardShaderWithEdge.maximumLOD = 300;
					}
					break;
				case ShaderOption.ForcedOnlyLightmap:
					EnviromentStandardShader.maximumLOD = 100;
					EnviromentStandardShaderWithEdge.maximumLOD = 100;
					break;
				case ShaderOption.ForcedOnlyUnlit:
					EnviromentStandardShader.maximumLOD = 0;
					EnviromentStandardShaderWithEdge.maximumLOD = 0;
					break;
			}



			{//Color Tint
				// Colors multiply per channel. The keyword is on only when the product differs
				// from white: white times white leaves it off, while (1,0.5,0.5) times white turns
				// it on.
				Color produceGlobalTint= globalEffectEnviTintColor * globalSystemEnviTintColor;

				if (produceGlobalTint != Color.white) {
					Shader.SetGlobalColor(_GlobalEnviTintColor,produceGlobalTint);
					ToggleGlobalKeyword(globalTintColor_ON,true);
				}else{
					ToggleGlobalKeyword(globalTintColor_ON,false);
				}
			}

			{//dynamic shadow
				// Alpha picks how far the color moves from white: alpha 0 gives white, alpha 1
				// gives the full color. The default alpha of about 0.56 lands a little past
				// halfway.
				Shader.SetGlobalColor(_GlobalDynamicShadowColor,Color.Lerp(Color.white,globalDynamicShadowColor,globalDynamicShadowColor.a));
				// This keyword is enabled on every call, whatever the lightmap state.
				ToggleGlobalKeyword(globalUseBakedLightMap_ON,true);
			}


			{//Texture Shadow
				if(useTexturedShadow){
					// Final tiling is the per-axis scale times the multiplier; the defaults give 1
					// × 10 = 10 on each axis.
					Shader.SetGlobalFloat(_GlobalTexturedShadowTextureScaleX,globalTexturedShadowTextureScaleX * globalTextureShadowTilingMultipier);
					Shader.SetGlobalFloat(_GlobalTexturedShadowTextureScaleY,globalTexturedShadowTextureScaleY * globalTextureShadowTilingMultipier);
					Shader.SetGlobalFloat(_GlobalTexturedShadowLerpOffset,globalTexturedShadowLerpOffset);
					
					Shader.SetGlobalTexture(_GloabalTexturedShadowTexture, globalTexturedShadowTexture);
					ToggleGlobalKeyword(globalUseTexturedShadow_ON,true);
				}else{
					ToggleGlobalKeyword(globalUseTexturedShadow_ON,false);
				}				
			}
	
			{//light probe
				// Probes stay off under ForcedOnlyUnlit even when baked probes exist.
				if(IsLightProbesBaked && _ShaderOption != ShaderOption.ForcedOnlyUnlit){
					Shader.SetGlobalFloat(_GloabalLightProbeUsePercentage,globalLightProbeStrength);
					ToggleGlobalKeyword(globalLightProbes_ON,true);	
				}else{
					ToggleGlobalKeyword(globalLightProbes_ON,false);	
				}
			}


			{//FOG
				Shader.SetGlobalColor(_GlobalFogColor,globalFogColor);
				Shader.SetGlobalFloat(_GlobalFogStart,globalFogStart);
				// A local copy is extended, so the zoom extension does not accumulate in
				// globalFogEnd from frame to frame.
				var savedGlobalFogEnd = globalFogEnd;
				
				if(shouldExtendFogEndIfCameraZoomOut){
					var zoomLevelRaw = CSingleton<CB_Camera>.Instance.m_cameraZoomLevel;
					if(zoomLevelRaw > zoomLevelThresholdToStartExtendFogEnd){
						// Mathf.Lerp clamps its t to 0–1, so zoom past 1 adds no more. Example
						// with threshold 0, zoom 0.5 and the default total of 20: progress is 0.5,
						// the extension is 10, and fog end goes from 11 to 21.
						float extendProgrss = Mathf.Lerp(0,1,(zoomLevelRaw - zoomLevelThresholdToStartExtendFogEnd) / (1 - zoomLevelThresholdToStartExtendFogEnd));
						float extendAmountNow = Mathf.Lerp(0,totalExtendFogEndAmountIfCameraFullyZoomOut,extendProgrss);
						savedGlobalFogEnd += extendAmountNow;
					}
				}
				
				// The value sent is 1/(start − end), not a clamped start. The defaults 7 and 11
				// give −0.25; with the 21 from the zoom example it becomes 1/−14.
				float globalFogStartClamped = 1/( globalFogStart - savedGlobalFogEnd);
				Shader.SetGlobalFloat(_GlobalFogParamFinalMul,globalFogStartClamped);
			}

			
			
			{//Tint Color BaseOn Target 2D Circle
				if(globalShouldTintBaseOnTarget2DCircle){
					// A white multiply color would give no visible tint, so the keyword is turned
					// off instead.
					if(TintBaseOnTarget2DCircle_MulColor != Color.white){
						ToggleGlobalKeyword("globalTintColorByTargetXZCircle2D_ON",true);
						Shader.SetGlobalVector("tintColorByTargetXZCircle2DCenterPos",TintBaseOnTarget2DCircle_CenterPos);

						// middleRadius sits 10% of the way from min to max. With min 0 and max 1
						// it is 0.1, so y = (1 − 0.1)/2 = 0.45 (half the band width) and z = (1 +
						// 0.1)/2 = 0.55 (band center).
						float middleRadius = TintBaseOnTarget2DCircle_MinRadius + (TintBaseOnTarget2DCircle_MaxRadius - TintBaseOnTarget2DCircle_MinRadius)*10/100;
						// x holds the grayscale of the multiply color. w swings once per second
						// between 0 and −0.2: the sine in −1..1 maps to 0..1, then is scaled by
						// −0.2.
						var paramPack = new Vector4(TintBaseOnTarget2DCircle_MulColor.grayscale
							,(TintBaseOnTarget2DCircle_MaxRadius-middleRadius)/2
							,(TintBaseOnTarget2DCircle_MaxRadius+middleRadius)/2
							,(Mathf.Sin(Time.time * Mathf.PI * 2)*0.5f + 0.5f)*-0.2f//offset
						);
						Shader.SetGlobalVector("tintColorByTargetXZCircleParamPack",paramPack);
						
					}else{
						ToggleGlobalKeyword("globalTintColorByTargetXZCircle2D_ON",false);
					}
				}else{
					ToggleGlobalKeyword("globalTintColorByTargetXZCircle2D_ON",false);
				}
			}


		}

		/// <summary>
		/// The current state is checked first, so the per-frame calls from
		/// SetGlobalShaderUniformVariable enable or disable a keyword only when it actually
		/// changes.
		/// </summary>
		void ToggleGlobalKeyword(string keyword,bool shouldToggle){
			if(shouldToggle){
				if(!Shader.IsKeywordEnabled(keyword)){
					Shader.EnableKeyword(keyword);	
				}
				
			}else if(!shouldToggle){
				if(Shader.IsKeywordEnabled(keyword)){
					Shader.DisableKeyword(keyword);	
				}
				
			}
		}
	}
}
