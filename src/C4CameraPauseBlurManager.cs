/*
 * Static entry point that configures the shared C4CameraPauseBlurRenderer singleton and then
 * starts or reverses its pause blur. Each call writes its settings onto the singleton before
 * triggering it, so the values are in place when CallStartBlurNow or CallStartRestore runs. It
 * returns the renderer's completion event so callers can subscribe to it.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

public static class C4CameraPauseBlurManager
{
	public static UnityEvent StartPauseCameraAndBlur(int totalFrameNumToCompleteBlur = 60, float memoryAllocateForBlurRenderTexture = 0.25f, Color? blurredTintColor = null)
	{
		CSingleton<C4CameraPauseBlurRenderer>.Instance.totalBlurFrameNum = totalFrameNumToCompleteBlur;
		CSingleton<C4CameraPauseBlurRenderer>.Instance.memoryMBAllocateToCache = memoryAllocateForBlurRenderTexture;
		// A null tint falls back to white, meaning no tint.
		CSingleton<C4CameraPauseBlurRenderer>.Instance.finalPauseColorTint = blurredTintColor.HasValue ? blurredTintColor.Value : Color.white;
		CSingleton<C4CameraPauseBlurRenderer>.Instance.CallStartBlurNow();
		
		return CSingleton<C4CameraPauseBlurRenderer>.Instance.OnBlurringFullyFinalized;
	}

	public static UnityEvent FadeoutBlurAndRestoreToNormal(float fadeoutDuration = 1f)
	{
		CSingleton<C4CameraPauseBlurRenderer>.Instance.fadeOutDuration = fadeoutDuration;
		CSingleton<C4CameraPauseBlurRenderer>.Instance.CallStartRestore();
		
		return CSingleton<C4CameraPauseBlurRenderer>.Instance.OnRestoreFullyFinished;
	}
}
