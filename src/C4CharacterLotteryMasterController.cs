/*
 * Plays a character lottery reveal for an array of results, driven by one coroutine that
 * StartAnimationNow launches. After a first full-screen click it pulls the lever, starts key
 * typing and its audio, shifts the camera, and plays a short card-eject preview for every result
 * in order. It then moves the camera back and plays a reveal for each result that waits for two
 * clicks, one to open the card and one to move on. All click waits share fullScreenClickReceiver
 * and a single lock, so only one wait runs at a time. BlurAndNoticeFinish ends the show once,
 * either at the normal end or from the early-exit button, and raises OnFullyFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C4CharacterLotteryMasterController : CSingleton<C4CharacterLotteryMasterController>
{
    /// <summary>
    /// Every click wait in this class listens to this button's OnPressed event.
    /// </summary>
    public CUI_Button fullScreenClickReceiver;
    /// <summary>
    /// Its OnUp is subscribed in StartAnimationNow and leads only to BlurAndNoticeFinish.
    /// </summary>
    public CUI_Button earlyExitButton;

    /// <summary>
    /// Raised at most once, inside BlurAndNoticeFinish; subscribers added after that call never
    /// hear it.
    /// </summary>
    public event Action OnFullyFinished;

    /// <summary>
    /// ShockWaveCallerFlatten is used for per-card hits, on 4- and 5-star previews and on every
    /// reveal. ShockWaveCaller fires once, when the preview phase ends.
    /// </summary>
    public CB_VictorySpawnShockWave ShockWaveCaller;
    public CB_VictorySpawnShockWave ShockWaveCallerFlatten;
    public CB_VictorySpawnRadialBlur RadialBlurCaller;
    public CB_VictoryColorTintBrightnessVignetteCaller BrightnessVignetteCaller;
    public CB_VictoryCameraShack CameraShackCaller;

    public SpriteRenderer darken2DLayer;

    public GameObject onShowCharParticle_5Star;
    public GameObject onShowCharParticle_4Star;
    public GameObject onShowCharParticle_3Star;

    public Animator pullLeverAnimator;

    public GameObject CVGO3Star;
    public GameObject CVGO4Star;
    public GameObject CVGO5Star;
    public Transform CVStartPos;
    public Transform CVEndPos;
    public AnimationCurve CVEjectUpwardAnimation;
    public AnimationCurve CVEjectCameraPosTimeCurve;
    public AnimationCurve CVEjectCameraSizeDiffTimeCurve;
    public Camera mainCamera;
    public AnimationCurve CVEjectHighRareTimeSlowTimeCurve;
    /// <summary>
    /// Seconds for one preview eject. Rarity 1 or 2 multiplies it by 0.8, so the default 0.5
    /// becomes 0.4.
    /// </summary>
    public float CVEjectUpwardAnimationDuration = 0.5f;
    /// <summary>
    /// Added to the orthographic size when the camera moves out and subtracted when it moves back;
    /// the default -1 takes a size of 5 to 4 and back again.
    /// </summary>
    public float CVEjectCameraSizeDiff = -1;

    /// <summary>
    /// Lock held by waitForUserClick so that a second click wait cannot start while one is running.
    /// </summary>
    private bool isWaitingForUserClick;
    /// <summary>
    /// Set by ClickReceiver_OnPressed and cleared each time a click wait begins.
    /// </summary>
    private bool isTargetButtonClicked;
    /// <summary>
    /// Makes BlurAndNoticeFinish run its body only the first time it is called.
    /// </summary>
    private bool isFinishNoticed;

    /// <summary>
    /// When false, enableCorrectCharRarityParticle returns before activating any particle.
    /// </summary>
    public bool ShouldShowEffectBehindCharSprite = true;

    //call this once after server API respond
    public void StartAnimationNow(SingleLotteryResultInfo[] results)
    {
        StartCoroutine(fullLotteryAnimation(results));
        // Early exit can come at any point of the running show; it only finishes and notifies, and
        // does not stop the coroutine.
        earlyExitButton.OnUp += EarlyExitButton_OnUp;
    }

    private IEnumerator fullLotteryAnimation(SingleLotteryResultInfo[] allCharResults)
    {
        //remind user that this is full screen button
        ClickNoticeGO.SetActive(true);
        yield return waitForUserClick(fullScreenClickReceiver);
        ClickNoticeGO.SetActive(false);

        // Automatic dynamic resolution is turned off and 60 FPS is forced before any effect plays.
        CSingleton<C4DynamicResolutionManager>.Instance.ShouldApplyAutoDynamicResolution = false;
        CSingleton<C4_Force60FpsWhenNeeded>.Instance.shouldForceAlways60FPS = true;


        pullLeverAnimator.Play("CharacterLotteryPullLever");
        playSFXOnce(sfxPullStick);

        playTypingAudio();
        // Lets the typing button manager press random keys until the previews are over.
        CSingleton<C4CharacterLotteryTypingButtonManager>.Instance.shouldType = true;

        // Waiting on the camera move holds the previews back until it ends. That takes about a
        // third of a second, because CVEjectingCameraEdit advances its timer at three times the
        // frame time.
        yield return CVEjectingCameraEdit(cameraUpwardMovementWhenCVEjecting, CVEjectCameraSizeDiff, false);


        // The machine particle fires both before and after the previews.
        machineStopParticle.Play(true);
        // Each preview is awaited, so cards eject one after another in array order. An empty array
        // skips straight to the ending effects and, after 0.75 s, to the finish.
        foreach (SingleLotteryResultInfo result in allCharResults)
        {
            yield return singleCharLotteryPreviewAnimation(result);
        }

        //close typing audio
        stopTypingAudio();

        playSFXOnce(sfxUnpullStick);
        CSingleton<C4CharacterLotteryTypingButtonManager>.Instance.shouldType = false;
        machineStopParticle.Play(true);

        ShockWaveCaller.VfxStartNow();

        RadialBlurCaller.VfxStartNow();
        BrightnessVignetteCaller.VfxStartNow();

        // The reverse lever clip plays while the camera returns. The revert call reads the
        // camera's current position and size, so it undoes the earlier shift only if nothing else
        // moved the camera in between.
        pullLeverAnimator.Play("CharacterLotteryPullLever_Reverse");


        //reset camera position and size to original
        yield return CVEjectingCameraEdit(cameraUpwardMovementWhenCVEjecting, CVEjectCameraSizeDiff, true);

        //switch back to original animator state so that we all sprite renderer won't be overwritten
        charSpritePopOutAnimator.enabled = false;
        // Reveals are awaited one at a time, and each blocks on two clicks, so the show length
        // depends on the player.
        foreach (SingleLotteryResultInfo result in allCharResults)
        {

            yield return singleLotteryAnimation(result);
        }

        //enable blur and game pause
        yield return new WaitForSeconds(0.75f);
        // If early exit already ran, this call returns at once.
        BlurAndNoticeFinish();
        CSingleton<C4_Force60FpsWhenNeeded>.Instance.shouldForceAlways60FPS = true;
    }

    /// <summary>
    /// Moves the camera on y by the given amount and changes its orthographic size by sizeDiff,
    /// negating both when revert is true. For example, from y 0 and size 5 with the defaults, the
    /// forward call ends near y 1 and size 4, and the revert brings it back.
    /// </summary>
    private IEnumerator CVEjectingCameraEdit(float cameraUpwardMovementWhenCVEjecting, float sizeDiff, bool revert)
    {
        float t01 = 0;
        Vector3 startPos = mainCamera.transform.position;
        Vector3 endPos = startPos + new Vector3(0, cameraUpwardMovementWhenCVEjecting, 0) * (revert ? -1f : 1f);
        float startSize = mainCamera.orthographicSize;
        float endSize = startSize + sizeDiff * (revert ? -1f : 1f);

        while (t01 < 1f)
        {
            float cameraPosFinalT01 = CVEjectCameraPosTimeCurve.Evaluate(t01);
            // Vector3.Slerp blends direction and length about the world origin, so the camera
            // follows an arc rather than a straight line unless both points lie on one ray from
            // the origin.
            mainCamera.transform.position = Vector3.Slerp(
                    startPos,
                    endPos,
                    cameraPosFinalT01
                );
            // Size follows its own curve, so zoom and movement can be timed separately.
            float cameraSizeFinalT01 = CVEjectCameraSizeDiffTimeCurve.Evaluate(t01);
            mainCamera.orthographicSize = Mathf.Lerp(
               startSize,
                    endSize,
                    cameraSizeFinalT01
                );

            yield return null;
            // The timer grows by three times the frame time after each frame, so the move lasts
            // about 0.33 s, roughly 20 frames at 60 FPS.
            t01 += Time.deltaTime * 3.0f;
        }
    }

    /// <summary>
    /// One-shot clips go through the global audio manager; the looping typing sound uses the local
    /// audioSourcePlayer instead.
    /// </summary>
    private void playSFXOnce(AudioClip audio)
    {
        CGlobalManager.Instance.AudioManager.PlaySFX(audio);
    }

    private void playTypingAudio()
    {
        audioSourcePlayer.Play();
    }

    private void stopTypingAudio()
    {
        audioSourcePlayer.Stop();
    }

    private void EarlyExitButton_OnUp(CUI_Button button)
    {
        BlurAndNoticeFinish();
    }

    /// <summary>
    /// One drawn unit. unitID is looked up in the unit database for sprite, placement and rarity,
    /// and isNewUnit decides whether the new-unit icon fades in.
    /// </summary>
    public struct SingleLotteryResultInfo
    {
        public string unitID;
        public bool isNewUnit;
    }

    /// <summary>
    /// Ejects one card. A new copy of the rarity's card prefab rises from CVStartPos to CVEndPos
    /// along CVEjectUpwardAnimation while the typewriter slider moves linearly from left to right.
    /// Then the copy is destroyed and the slider jumps to its rest point.
    /// </summary>
    private IEnumerator singleCharLotteryPreviewAnimation(SingleLotteryResultInfo result)
    {
        var rarity = getCharRareLevelIn_0to2_range(result.unitID);

        var CVGO = getCharCVGO(result.unitID);
        CVGO = Instantiate(CVGO);

        playSFXOnce(sfxPaperOut);

        float duration = CVEjectUpwardAnimationDuration;
        // Rarity 1 and 2 add blur, vignette and a flat shock wave, drop game time to 0.2 and
        // shorten the eject.
        if (rarity >= 1)
        {
            BrightnessVignetteCaller.VfxStartNow();
            RadialBlurCaller.VfxStartNow();
            ShockWaveCallerFlatten.VfxStartNow();
            CB_Manager.GameTime.timeScale = 0.2f;

            duration *= 0.8f;
            playSFXOnce(sfx4StarExtra);
        }
        CameraShackCaller.VfxStartNow();

        float t01 = 0;
        while (t01 < 1f)
        {
            typeMachineSlider.position = Vector3.Lerp(
            typeMachineSliderLeftPos.position,
            typeMachineSliderRightPos.position,
                t01
             );
            CVGO.transform.position = Vector3.Lerp(
                CVStartPos.position,
                CVEndPos.position,
                CVEjectUpwardAnimation.Evaluate(t01)
             );
            // Each frame the time scale moves toward 1 by the curve's value as a fraction; for
            // example, from 0.2 with a curve value of 0.5 it becomes 0.6. For rarity 0 it starts
            // from whatever value it already had.
            CB_Manager.GameTime.timeScale = Mathf.Lerp(
                CB_Manager.GameTime.timeScale,
                1f,
                CVEjectHighRareTimeSlowTimeCurve.Evaluate(t01)
             );

            t01 += Time.deltaTime / duration;

            yield return null;
        }
        Destroy(CVGO);
        typeMachineSlider.position = typeMachineSliderOriginalPos.position;


        // Set to exactly 1 afterwards in case the curve did not reach full strength.
        CB_Manager.GameTime.timeScale = 1f;
    }

    public Transform typeMachineSlider;
    public Transform typeMachineSliderLeftPos;
    public Transform typeMachineSliderRightPos;
    public Transform typeMachineSliderOriginalPos;

    public Transform CVToClickStartPos;
    public Transform CVToClickStopPos;
    public AnimationCurve CVToClickMoveCurve;

    /// <summary>
    /// Reveals one result. The character sprite is prepared hidden and an enlarged card copy slides
    /// in. After a click, the sprite, stars and effects pop out over a darkened screen; a second
    /// click closes it while the darkening fades back.
    /// </summary>
    private IEnumerator singleLotteryAnimation(SingleLotteryResultInfo result)
    {
        Sprite charSprite = loadCharSprite(result.unitID);
        charSpriteRenderer.sprite = charSprite;
        charSpriteRenderer.transform.localPosition = getCharSpritePosition(result.unitID);
        charSpriteRenderer.transform.localRotation = Quaternion.Euler(getCharSpriteRotation(result.unitID));
        charSpriteRenderer.transform.localScale = getCharSpriteScale(result.unitID);
        // Kept hidden until the card is clicked.
        charSpriteRenderer.enabled = false;

        var CVGO = getCharCVGO(result.unitID);
        CVGO = Instantiate(CVGO);
        // Reveal copies are drawn at 1.2 times the prefab's scale.
        CVGO.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        playSFXOnce(sfxPaperRead);
        //show up

        float CVPaperMoveT01 = 0;
        float CVPaperMoveDuration = 0.5f;
        // The card slide lasts CVPaperMoveDuration, 0.5 s, shaped by CVToClickMoveCurve.
        while (CVPaperMoveT01 < 1f)
        {
            CVGO.transform.position = Vector3.Lerp(
                CVToClickStartPos.position,
                CVToClickStopPos.position,
                CVToClickMoveCurve.Evaluate(CVPaperMoveT01)
                );
            CVPaperMoveT01 += Time.deltaTime / CVPaperMoveDuration;
            yield return null;
        }
        clickCVNoticeGO.SetActive(true);
        // If a click wait is already running, this one logs an error and returns at once, and the
        // reveal goes on without waiting.
        yield return waitForUserClick(fullScreenClickReceiver);
        clickCVNoticeGO.SetActive(false);

        //CHARA SPRITE POP OUT
        playSFXOnce(sfxCharaGet);
        // Re-enabled here after fullLotteryAnimation disabled it before the reveals.
        charSpritePopOutAnimator.enabled = true;

        int rarity = getCharRareLevelIn_0to2_range(result.unitID);
        charSpriteRenderer.enabled = true;
        enableCorrectRarity(rarity);
        // Layer -1 and normalized time 0 restart the clip from its start even when that state is
        // already playing.
        charSpritePopOutAnimator.Play("CharLotteryCharSpritePopOut", -1, 0);
        charRarityPopOutAnimator.Play("CharLotteryCharRarityPopOut", -1, 0);
        ShockWaveCallerFlatten.VfxStartNow();
        RadialBlurCaller.VfxStartNow();
        // Camera shake and vignette are reserved for rarity 1 and 2.
        if (rarity >= 1)
        {
            CameraShackCaller.VfxStartNow();
            BrightnessVignetteCaller.VfxStartNow();
        }

        // Darkens to 0.85 alpha over 0.05 s and is awaited, so the rarity particle starts only
        // once the screen is dark.
        yield return runDarkenFadeInOutOnce(0f, 0.85f, 0.05f);

        enableCorrectCharRarityParticle(rarity);

        // enable when the unit is indeed new
        if (result.isNewUnit)
        {
            newUnitNotice.enabled = true;
            // The fade-in runs alongside and is not awaited.
            StartCoroutine(fadeInNewUnitIcon());
        }
        else
        {
            newUnitNotice.enabled = false;
        }

        // Clicks during this 0.45 s pause are not counted, because the next wait clears the
        // clicked flag when it starts.
        yield return new WaitForSeconds(.45f);

        //click to close this and go to next
        yield return waitForUserClick(fullScreenClickReceiver);
        Destroy(CVGO);
        newUnitNotice.enabled = false;
        // The fade-out is not awaited. It lasts 0.5 s while darkening back takes 0.25 s, so it
        // finishes 0.25 s into the next result's 0.5 s card slide, before that result's sprite is
        // shown.
        StartCoroutine(fadeoutCharSingleResult());

        //darken back to 0
        yield return runDarkenFadeInOutOnce(0.85f, 0f, 0.25f);
    }

    /// <summary>
    /// Fades the new-unit icon from transparent black to opaque white over 0.33 s.
    /// </summary>
    private IEnumerator fadeInNewUnitIcon()
    {
        float t01 = 0;
        while (t01 < 1f)
        {
            Color from = new Color(0, 0, 0, 0);
            Color to = new Color(1, 1, 1, 1);
            newUnitNotice.color = Color.Lerp(from, to, t01);
            yield return null;
            t01 += Time.deltaTime / 0.33f;
        }
    }

    public SpriteRenderer charSpriteRenderer;
    public SpriteRenderer Rarity3Star;
    public SpriteRenderer Rarity4Star;
    public SpriteRenderer Rarity5Star;
    public Animator charSpritePopOutAnimator;
    public Animator charRarityPopOutAnimator;

    public SpriteRenderer newUnitNotice;

    /// <summary>
    /// Stops the rarity particles and plays the fade-out clips, then after 0.5 s hides the sprite
    /// and every star sprite.
    /// </summary>
    private IEnumerator fadeoutCharSingleResult()
    {
        disableRarityParticle();

        charSpritePopOutAnimator.Play("CharLotteryCharSpriteFadeOut", -1, 0);
        charRarityPopOutAnimator.Play("CharLotteryCharRarityFadeOut", -1, 0);
        yield return new WaitForSeconds(0.5f);
        charSpriteRenderer.enabled = false;
        disableRaritySprite();
    }

    /// <summary>
    /// Called both at the normal end and by early exit, but runs only once; it disables the click
    /// receiver, which then blocks any click wait still running.
    /// </summary>
    private void BlurAndNoticeFinish()
    {
        if (isFinishNoticed)
        {
            return;
        }
        isFinishNoticed = true;
        fullScreenClickReceiver.enabled = false;
        C4CameraPauseBlurManager.StartPauseCameraAndBlur(60, 0.25f, Color.gray);
        //fire on finish event
        if (OnFullyFinished != null)
        {
            Debug.Log("CharLottery animation finished, safe to show all results now");
            OnFullyFinished();
        }
    }

    //darken 2d

    private IEnumerator runDarkenFadeInOutOnce(float fromDarken, float toDarken, float duration)
    {
        // The layer is enabled before the first frame so the fade from fromDarken shows at once.
        darken2DLayer.enabled = true;
        darken2DLayer.color = new Color(0, 0, 0, fromDarken);
        float darkenT01 = 0;
        while (darkenT01 < 1f)
        {
            // Progress is added before the blend, so the first frame already moves. With 0.05 s at
            // 60 FPS the darken takes about three frames, and Mathf.Lerp clamps any overshoot past
            // 1.
            darkenT01 += Time.deltaTime / duration;
            Color resultColor = darken2DLayer.color;
            resultColor.a = Mathf.Lerp(fromDarken, toDarken, darkenT01);
            darken2DLayer.color = resultColor;

            // The car tint is the inverse of the darken alpha; for example, alpha 0.85 makes the
            // car 0.15 grey.
            CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.CarFinalTintColor = new Color(1f - resultColor.a, 1f - resultColor.a, 1f - resultColor.a, 1f);
            yield return null;
        }
        // Final values are written exactly after the loop.
        darken2DLayer.color = new Color(0, 0, 0, toDarken);
        // The layer is turned off only after fading all the way out.
        if (Mathf.Approximately(toDarken, 0))
            darken2DLayer.enabled = false;
    }

    /// <summary>
    /// Waits for one press of targetButton. It takes the lock, subscribes, clears the flag, polls
    /// once per frame, then unsubscribes and frees the lock. Clearing the flag after subscribing
    /// means presses made before the wait began never count.
    /// </summary>
    private IEnumerator waitForUserClick(CUI_Button targetButton)
    {
        if (isWaitingForUserClick)
        {
            Debug.LogError("waitForUserClick is locked already , abort call");
            yield break;
        }
        else
        {
            this.isWaitingForUserClick = true;
        }
        targetButton.OnPressed += ClickReceiver_OnPressed;
        isTargetButtonClicked = false;

        while (!this.isTargetButtonClicked)
        {

            yield return null;
        }

        //if is clicked
        targetButton.OnPressed -= ClickReceiver_OnPressed;

        isWaitingForUserClick = false;
    }

    private void ClickReceiver_OnPressed(CUI_Button button)
    {
        isTargetButtonClicked = true;
    }

    /// <summary>
    /// Each helper below fetches the unit data again per call, with no check for a missing ID.
    /// </summary>
    Sprite loadCharSprite(string unitID)
    {
        CB_Database_UnitData unit = CDatabase.getUnitData(unitID);
        return CAssetLoader.GetAsset<Sprite>(
                unit.UnitAsset.FullImageAssetId
            );
    }

    Vector3 getCharSpritePosition(string unitID)
    {
        CB_Database_UnitData unit = CDatabase.getUnitData(unitID);
        return unit.UnitAsset.FullImageAssetPosition;
    }

    Vector3 getCharSpriteRotation(string unitID)
    {
        CB_Database_UnitData unit = CDatabase.getUnitData(unitID);
        return unit.UnitAsset.FullImageAssetRotation;
    }
    Vector3 getCharSpriteScale(string unitID)
    {
        CB_Database_UnitData unit = CDatabase.getUnitData(unitID);
        return unit.UnitAsset.FullImageAssetScale;
    }

    /// <summary>
    /// Maps database rarity to 0–2 by subtracting 3: 3 → 0, 4 → 1, 5 → 2. Any other stored value
    /// gives a number outside 0–2, and the callers' switches throw ArgumentOutOfRangeException for
    /// it.
    /// </summary>
    int getCharRareLevelIn_0to2_range(string unitID)
    {
        CB_Database_UnitData unit = CDatabase.getUnitData(unitID);
        int rarity = unit.m_rarity;
        int rarityInNoramlRange = rarity - 3;
        return rarityInNoramlRange;
    }

    /// <summary>
    /// Returns the prefab itself; both callers instantiate a copy and destroy that copy when done.
    /// </summary>
    GameObject getCharCVGO(string unitID)
    {
        int rare = getCharRareLevelIn_0to2_range(unitID);
        //keep it sync with Animator
        switch (rare)
        {
            case 0:
                return CVGO3Star;
            case 1:
                return CVGO4Star;
            case 2:
                return CVGO5Star;
            default:
                throw new System.ArgumentOutOfRangeException("unitID");
        }
    }

    /// <summary>
    /// Hides all stars first so exactly one is active afterwards; an out-of-range value throws
    /// after they are all hidden.
    /// </summary>
    void enableCorrectRarity(int rarity_0to2)
    {
        disableRaritySprite();
        //keep it sync with Animator
        switch (rarity_0to2)
        {
            case 0:
                Rarity3Star.gameObject.SetActive(true);
                break;
            case 1:
                Rarity4Star.gameObject.SetActive(true);
                break;
            case 2:
                Rarity5Star.gameObject.SetActive(true);
                break;
            default:
                throw new System.ArgumentOutOfRangeException("rarity_0to2");
        }
    }

    void disableRaritySprite()
    {
        Rarity3Star.gameObject.SetActive(false);
        Rarity4Star.gameObject.SetActive(false);
        Rarity5Star.gameObject.SetActive(false);
    }

    /// <summary>
    /// Particles stay active until fadeoutCharSingleResult calls disableRarityParticle.
    /// </summary>
    void enableCorrectCharRarityParticle(int rarity_0to2)
    {
        if (!ShouldShowEffectBehindCharSprite)
            return;

        switch (rarity_0to2)
        {
            case 0:
                onShowCharParticle_3Star.SetActive(true);
                break;
            case 1:
                onShowCharParticle_4Star.SetActive(true);
                break;
            case 2:
                onShowCharParticle_5Star.SetActive(true);
                break;
            default:
                throw new System.ArgumentOutOfRangeException("rarity_0to2");
        }
    }

    void disableRarityParticle()
    {
        onShowCharParticle_3Star.SetActive(false);
        onShowCharParticle_4Star.SetActive(false);
        onShowCharParticle_5Star.SetActive(false);
    }

    public GameObject ClickNoticeGO;
    public GameObject clickCVNoticeGO;

    /// <summary>
    /// Used both ways by CVEjectingCameraEdit: added on the way out, subtracted on the way back.
    /// </summary>
    public float cameraUpwardMovementWhenCVEjecting = 1f;



    public ParticleSystem machineStopParticle;
    /// <summary>
    /// Plays the looping typing sound; playTypingAudio and stopTypingAudio start and stop it.
    /// </summary>
    public AudioSource audioSourcePlayer;

    public AudioClip sfxTypingLoop;
    public AudioClip sfxPaperRead;
    public AudioClip sfxPaperOut;
    public AudioClip sfxCharaGet;
    public AudioClip sfxPullStick;
    public AudioClip sfxUnpullStick;
    public AudioClip sfx4StarExtra;

}
