/*
 * Plays a weapon-draw animation for a list of results, one after another, inside one coroutine
 * started by StartAnimationNow. For each result a car carrying a rock drives in, a tap on the
 * full-screen button swings a hammer, and rarer weapons need extra taps while the shared tension
 * level rises and each hit's screen effects grow with it. The rock then breaks, the weapon model
 * spins over a darkened screen, and the car drives off in a separate coroutine. When all results
 * have played, or the early-exit button is released, the screen is blurred and OnFullyFinished is
 * raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxriTro.Discription.Standard;
using UnityEngine;

public class C4WeaponLotteryMasterController : CSingleton<C4WeaponLotteryMasterController>
{
    /// <summary>
    /// One draw result; ActionID is the key passed to the database to look up the weapon's rarity
    /// and model.
    /// </summary>
    public struct SingleLotteryResultInfo {
        public string ActionID;
    }
    
    public GameObject carPrefab;
    public GameObject rockPrefab;
    
    public Transform carSpawnPos;
    public Transform carStopPos;
    public Transform carExitPos;

    public GameObject hammerGameObject;
    public Animation hammerAnimation;
    
    public CUI_Button fullScreenClickReceiver;
    public CUI_Button earlyExitButton;
    
    public CB_VictorySpawnShockWave ShockWaveCaller;
    public CB_VictorySpawnRadialBlur RadialBlurCaller;
    public CB_VictoryColorTintBrightnessVignetteCaller BrightnessVignetteCaller;
    public CB_VictoryCameraShack CameraShackCaller;
    
    public SpriteRenderer darken2DLayer;
    
    public ParticleSystem hammerOnHitParticle;

    public AudioClip[] hammer_3_4_5_hitSfxArray;
    public AudioClip weaponGet;
    public AudioClip rockBreakAudio;
    
    public Transform weaponSpawnPos;
    public GameObject onShowWeaponParticle_5Star;
    public GameObject onShowWeaponParticle_4Star;
    public GameObject onShowWeaponParticle_3Star;


    public event Action OnFullyFinished;

    /// <summary>
    /// The coroutine's first frame is spent on a yield, so OnFullyFinished subscribers added right
    /// after this call still hear the finish.
    /// </summary>
    public void StartAnimationNow(SingleLotteryResultInfo[] results) {
        lotterySequenceCoroutine = StartCoroutine(fullLotteryAnimation(results));
        earlyExitButton.OnUp += EarlyExitButton_OnUp;
    }

    /// <summary>
    /// Lock held by waitForUserClick so that only one click wait is in progress at a time.
    /// </summary>
    private bool isWaitingForUserClick = false;

    /// <summary>
    /// Kept so the early-exit handler can stop the whole sequence.
    /// </summary>
    private Coroutine lotterySequenceCoroutine;
    
    /// <summary>
    /// Plays each result strictly in turn, since each nested animation is awaited; with an empty
    /// array it only waits 0.75 s before finishing. Dynamic resolution is turned off and 60 FPS
    /// forced before the first result.
    /// </summary>
    private IEnumerator fullLotteryAnimation(SingleLotteryResultInfo[] allWeaponResults) {
        CSingleton<C4DynamicResolutionManager>.Instance.ShouldApplyAutoDynamicResolution = false;
        CSingleton<C4_Force60FpsWhenNeeded>.Instance.shouldForceAlways60FPS = true;
        foreach (SingleLotteryResultInfo result in allWeaponResults) {
            yield return singleLotteryAnimation(result);
        }
        yield return new WaitForSeconds(0.75f);
        BlurAndNoticeFinish();
    }

    /// <summary>
    /// Stops the sequence and finishes at once; a car already driving off keeps moving, because its
    /// exit runs as a separate coroutine.
    /// </summary>
    private void EarlyExitButton_OnUp(CUI_Button button)
    {
        if (lotterySequenceCoroutine != null) {
            StopCoroutine(lotterySequenceCoroutine);
        }
        BlurAndNoticeFinish();
    }

    /// <summary>
    /// Disabling the click receiver keeps further taps from reaching it; the event is raised only
    /// when it has a subscriber.
    /// </summary>
    private void BlurAndNoticeFinish() {
        fullScreenClickReceiver.enabled = false;
        C4CameraPauseBlurManager.StartPauseCameraAndBlur(60, 0.25f, Color.gray);
        if (OnFullyFinished != null) {
            Debug.Log("WeaponLottery animation finished, safe to show all results now");
            OnFullyFinished();
        }
    }

    /// <summary>
    /// Tension is reset both before the car arrives and again once it stops, so the first hit's
    /// effects run at level zero. The number of extra taps equals the rarity level, 0 to 2.
    /// </summary>
    private IEnumerator singleLotteryAnimation(SingleLotteryResultInfo weaponResultInfo) {

        yield return null;
        CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.ResetGraphicsTensionLevel();
        hammerGameObject.SetActive(false);
        GameObject car = Instantiate(carPrefab) as GameObject;
        car.transform.position = carSpawnPos.position;
        float carMoveFromRightToCenterT01 = 0f;
        while (carMoveFromRightToCenterT01 < 1f) {
            // Progress advances by frame time over the configured duration, so 1 s at 60 FPS takes
            // about 60 frames; LerpUnclamped lets a curve value above 1 move the car past the stop
            // point.
            carMoveFromRightToCenterT01 += Time.deltaTime / carMoveFromRightToCenterDuration;
            float posLerpT = carMoveFromRightToCenterCurve.Evaluate(carMoveFromRightToCenterT01);
            car.transform.position = Vector3.LerpUnclamped(carSpawnPos.position, carStopPos.transform.position, posLerpT);
            yield return null;
        }
        hammerGameObject.SetActive(true);
        hammerAnimation.Stop();
        hammerAnimation.Play("WeaponLotteryHammerFirstPrepareLoop");
        CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.ResetGraphicsTensionLevel();
        // Read before the tap wait; it sets how many extra hits follow the first.
        int targetMaxTensionLevel = getWeaponRareLevelIn_0to2_range(weaponResultInfo.ActionID);
        yield return waitForUserClick(fullScreenClickReceiver);
        
        //swing hammer & hit rock
        
        hammerAnimation.Stop();
        hammerAnimation.Play("WeaponLotteryHammerFirstSwing");
        // The hit effects start only after the swing clip's full length has elapsed.
        yield return new WaitForSeconds(hammerAnimation.GetClip("WeaponLotteryHammerFirstSwing").length);
        SpawnOnHitHammerVFX(car);
        // The sound array is indexed by hit number, so it needs at least rarity level plus one
        // entries; index 0 is the first hit.
        playSFXOnce(hammer_3_4_5_hitSfxArray[0]);
        car.GetComponent<C4WeaponLottery_RockOnCarController>().SwitchToTexture(1);
        
        
        //  start wait for last few clicks subsequently ...

        for (int i = 1; i <= targetMaxTensionLevel; ++i) {
            CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.increaseGraphicsTensionLevel();
            
            // Up to one second of pause that a mouse press ends early, before the tap on the click
            // receiver is awaited.
            float timeToWait = 1f;
            while (timeToWait > 0) {
                if (Input.GetMouseButtonDown(0))
                {
                    break;
                }
                yield return null;
                timeToWait -= Time.deltaTime;
            }

            yield return waitForUserClick(fullScreenClickReceiver);
            
            SpawnOnHitHammerVFX(car);
            playSFXOnce(hammer_3_4_5_hitSfxArray[i]);

        }
        
        // Gray holds during the rock break and weapon display and is set back to white afterwards.
        CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.AllSpriteFinalTintColor = Color.gray;
        yield return FullRockBroken(car);
        yield return FullShowWeaponProcess(weaponResultInfo.ActionID);
        CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.AllSpriteFinalTintColor = Color.white;
        CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.ResetGraphicsTensionLevel();
        // Not awaited: the car leaves while the next result's animation begins.
        StartCoroutine(moveCarToLeftThenDestroy(car.transform));
    }


    /// <summary>
    /// Null or missing clips are skipped silently.
    /// </summary>
    private void playSFXOnce(AudioClip audio) {
        if(audio)
            CGlobalManager.Instance.AudioManager.PlaySFX(audio);   
    }

    public float carMoveFromRightToCenterDuration = 1f;
    public AnimationCurve carMoveFromRightToCenterCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public AnimationCurve carExitCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);


    /// <summary>
    /// Emission is switched off so no new particles spawn while existing ones remain; the move
    /// lasts about one second, because progress grows by raw frame time with no duration field.
    /// </summary>
    IEnumerator moveCarToLeftThenDestroy(Transform car) {
        //   stop particle emission
        ParticleSystem[] vfxArray = car.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem vfx in vfxArray) {
            ParticleSystem.EmissionModule em = vfx.emission;
            em.enabled = false;
        }
        
        //   move
        float moveT01 = 0f;
        while (moveT01 < 1f) {
            float lerpValue = carExitCurve.Evaluate(moveT01);
            car.position = Vector3.Lerp(carStopPos.position, carExitPos.position, lerpValue);
            moveT01 += Time.deltaTime;
            yield return null;
        }
        Destroy(car.gameObject);
    }

    /// <summary>
    /// Without a car only the screen effects play. Each effect's settings are scaled by the tension
    /// level, fired, then put back, so the base values never drift. At level 2: shock wave
    /// intensity and size ×2 and duration ×3; radial blur intensity ×3.2 and duration ×3; camera
    /// shake ×5; brightness ×4.
    /// </summary>
    void SpawnOnHitHammerVFX(GameObject car = null) {
        if (car) {
            hammerAnimation.Stop();
            hammerAnimation.Play();
            hammerOnHitParticle.Play();
            car.GetComponent<C4WeaponLottery_RockOnCarController>().ShackOnce();
        }
        
        
        int level = CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.CurrentTensionLevel;
      
        float oldIntensity = ShockWaveCaller.intensity;
        float oldDuration = ShockWaveCaller.duration;
        float oldRadius = ShockWaveCaller.size;
        ShockWaveCaller.intensity *= (1f+level*0.5f);
        ShockWaveCaller.duration *= (1f+level*1f);
        ShockWaveCaller.size     *= (1f+level*0.5f);
        ShockWaveCaller.VfxStartNow();
        ShockWaveCaller.intensity = oldIntensity;
        ShockWaveCaller.duration = oldDuration;
        ShockWaveCaller.size = oldRadius;
        
        
        float oldRBIntensity = RadialBlurCaller.intensity;
        float oldRBDuration = RadialBlurCaller.duration;
        RadialBlurCaller.intensity *= (1f + level*1.1f);
        RadialBlurCaller.duration *= (1f+level  * 1);
        RadialBlurCaller.VfxStartNow();
        RadialBlurCaller.intensity = oldRBIntensity;
        RadialBlurCaller.duration = oldRBDuration;
        
        float oldCSIntensity = CameraShackCaller.intensity;
        CameraShackCaller.intensity *= (1f + level * 2);
        CameraShackCaller.VfxStartNow();
        CameraShackCaller.intensity = oldCSIntensity;

        float oldCVIBASINTensity = BrightnessVignetteCaller.brightness;
        BrightnessVignetteCaller.brightness *= (1f + level * 1.5f);
        BrightnessVignetteCaller.VfxStartNow();
        BrightnessVignetteCaller.brightness = oldCVIBASINTensity;

    }

    /// <summary>
    /// Tension equals the rarity level here, since it was raised once per extra hit after a reset;
    /// level 2 shortens both pauses. Each pause ends early on a mouse press, and the rock switches
    /// to its broken texture between them.
    /// </summary>
    IEnumerator FullRockBroken(GameObject car) {
        bool isBestRarity = CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.CurrentTensionLevel == 2;
        float timeToWait = isBestRarity ? 0.2f : 0.8f;
        while (timeToWait > 0)
        {
            if (Input.GetMouseButtonDown(0))
            {
                break;
            }

            yield return null;
            timeToWait -= Time.deltaTime;
        }

        car.GetComponent<C4WeaponLottery_RockOnCarController>().SwitchToTexture(2);
        playSFXOnce(rockBreakAudio);
        
        timeToWait = isBestRarity ? 0.33f : 0.66f;
        while (timeToWait > 0)
        {
            if (Input.GetMouseButtonDown(0))
            {
                break;
            }

            yield return null;
            timeToWait -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Fades the darkening in over 0.15 s, shows the weapon, spins it until dismissed, then resets
    /// tension and fades out over 0.3 s.
    /// </summary>
    IEnumerator FullShowWeaponProcess(string id) {
        //  fade in darken
        yield return runDarkenFadeInOutOnce(0, darkenPercentageWhenShowWeapon, 0.15f);
        hammerGameObject.SetActive(false);
        
        turnOnShowWeaponEffect(id);
        SpawnOnHitHammerVFX();
        playSFXOnce(weaponGet);

        // The root spins around Y while the child layer holds a fixed 30-degree tilt, so the spin
        // leaves the tilt unchanged.
        GameObject weaponRoot = new GameObject();
        weaponRoot.transform.position = weaponSpawnPos.transform.position;

        GameObject weaponLocalRotateLayer = new GameObject();
        weaponLocalRotateLayer.transform.parent = weaponRoot.transform;
        weaponLocalRotateLayer.transform.localPosition = Vector3.zero;
        weaponLocalRotateLayer.transform.localRotation = Quaternion.Euler(new Vector3(30, 0, 0));
        weaponLocalRotateLayer.transform.localScale    = Vector3.one;
        
        
        GameObject weaponGO = loadWeaponPrefab(id);
        weaponGO = Instantiate(weaponGO) as GameObject;
        weaponGO.transform.parent = weaponLocalRotateLayer.transform;
        weaponGO.transform.localPosition = Vector3.zero;
        weaponGO.transform.localRotation = Quaternion.identity;
        weaponGO.transform.localScale    = Vector3.one;
        MeshRenderer mr = weaponGO.GetComponentInChildren<MeshRenderer>();
        // Falls back to a skinned mesh when no plain mesh renderer exists; with neither present,
        // reading bounds throws.
        Bounds weaponBound = mr != null ? mr.bounds : weaponGO.GetComponentInChildren<SkinnedMeshRenderer>().bounds;
        Vector3 weaponCenter = weaponBound.center;

        if (mr) {
            float scaleRatio = 30f;
            // Scales the model so its bounds height becomes 15 units: a height of 3 gives a ratio
            // of 5. The offset moves the bounds center onto the root, scaled by the same ratio.
            scaleRatio = scaleRatio / (weaponBound.size.y * 2f);
            weaponGO.transform.localPosition = new Vector3(0 , (weaponGO.transform.position - weaponCenter).y * scaleRatio , 0);
            weaponGO.transform.localScale = new Vector3(scaleRatio,scaleRatio,scaleRatio);
        }
        else {
            //skinned mesh renderer
            weaponGO.transform.localPosition = new Vector3(0,-3f,0);
            weaponGO.transform.localScale = new Vector3(50,50,50);
            weaponLocalRotateLayer.transform.localRotation = Quaternion.Euler(new Vector3(255, 0, 0));
        }
        
        
        float rotateTimePassed = 0f;
        // Speed drops by 12 per second from 12 to a floor of 1, so rotation slows from 1200 to 100
        // degrees per second within about 0.92 s.
        float rotateSpeed = 12f;
        // Rarity 0, 1 and 2 give minimum display times of 1, 1.5 and 2 seconds.
        float weaponMinHoldTime = 1f + getWeaponRareLevelIn_0to2_range(id) * 0.5f;
        bool doubleClicked = false;
        
        while (true) {
            rotateSpeed -= Time.deltaTime * 12f;
            rotateSpeed = Math.Max(rotateSpeed, 1);
            
            weaponRoot.transform.Rotate(new Vector3(0 , rotateSpeed * Time.deltaTime * 100f , 0));
            yield return null;
            rotateTimePassed += Time.deltaTime;
            // A press after the hold time ends the display; an earlier press only sets
            // doubleClicked, so a second press ends it whatever the elapsed time.
            if (Input.GetMouseButtonDown(0) && (rotateTimePassed > weaponMinHoldTime || doubleClicked)) {
                break;
            } 
            if (Input.GetMouseButtonDown(0)) {
                doubleClicked = true;
            }
        }
        
        Destroy(weaponRoot);
        turnOffShowWeaponEffect();
        CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.ResetGraphicsTensionLevel();
        yield return runDarkenFadeInOutOnce(darkenPercentageWhenShowWeapon, 0, 0.3f);
    }

    /// <summary>
    /// Alpha of the black overlay while the weapon is shown.
    /// </summary>
    private float darkenPercentageWhenShowWeapon = 0.6666f;
    
    /// <summary>
    /// Rarity levels outside 0 to 2 turn on no effect.
    /// </summary>
    void turnOnShowWeaponEffect(string id) {
        switch (getWeaponRareLevelIn_0to2_range(id)) {
            case 0:
                onShowWeaponParticle_3Star.SetActive(true);
                break;
            case 1:
                onShowWeaponParticle_4Star.SetActive(true);
                break;
            case 2:
                onShowWeaponParticle_5Star.SetActive(true);
                break;
        }
    }

    void turnOffShowWeaponEffect()
    {
        onShowWeaponParticle_5Star.SetActive(false);
        onShowWeaponParticle_4Star.SetActive(false);
        onShowWeaponParticle_3Star.SetActive(false);
    }

    /// <summary>
    /// Lerps the overlay alpha over duration seconds and sets the car tint to the matching inverse
    /// gray, so alpha 0.6666 gives 0.3334; the exact target alpha is written at the end, and the
    /// overlay is disabled after fading to zero.
    /// </summary>
    IEnumerator runDarkenFadeInOutOnce(float fromDarken, float toDarken, float duration)
    {
        darken2DLayer.enabled = true;
        darken2DLayer.color = new Color(0,0,0, fromDarken);
        float darkenT01 = 0f;
        while (darkenT01 < 1f) {
            darkenT01 += Time.deltaTime / duration;
            Color resultColor = darken2DLayer.color;
            resultColor.a = Mathf.Lerp(fromDarken, toDarken, darkenT01);
            darken2DLayer.color = resultColor;
            
            CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.CarFinalTintColor = new Color(1 - resultColor.a, 1 - resultColor.a , 1 - resultColor.a, 1);
            yield return null;
        }
        darken2DLayer.color = new Color(0,0,0, toDarken);
        if (Mathf.Approximately(toDarken, 0)) {
            darken2DLayer.enabled = false;
        }
    }
    
    /// <summary>
    /// If another wait holds the lock, this logs an error and returns at once, so the caller
    /// continues without a tap. The flag is cleared after subscribing so earlier presses do not
    /// count; polling once per frame ends on the next OnPressed.
    /// </summary>
    IEnumerator waitForUserClick(CUI_Button targetButton)
    {
        if (isWaitingForUserClick) {
            Debug.LogError("waitForUserClick is locked already , abort call");
            yield break;
        }
        isWaitingForUserClick = true;

        targetButton.OnPressed += ClickReceiver_OnPressed;
        isTargetButtonClicked = false;
        while (!isTargetButtonClicked) {
            yield return null;
        }
        targetButton.OnPressed -= ClickReceiver_OnPressed;
        
        isWaitingForUserClick = false;
    }

    private bool isTargetButtonClicked = false;
    private void ClickReceiver_OnPressed(CUI_Button button)
    {
        isTargetButtonClicked = true;
    }


    /// <summary>
    /// Prefers the right-hand weapon, then the left, then the generic one; throws when none is set.
    /// </summary>
    GameObject loadWeaponPrefab(string actionID) {
        CB_ActionData actionData = CDatabase.getActionData(actionID);
        var assets = CActionReader.ReadWeaponAsset(actionData);
        
        if (assets.WeaponR)
            return assets.WeaponR;
        
        if (assets.WeaponL)
            return assets.WeaponL;
        
        if (assets.Weapon)
            return assets.Weapon;
        
        throw new NullReferenceException("weaponData do not contain valid gameObject in WweaponR/WeaponL/Weapon:" + actionID);
    }

    /// <summary>
    /// Subtracts 3 from the raw rarity, so raw 3, 4 and 5 give 0, 1 and 2; other raw values fall
    /// outside that range.
    /// </summary>
    int getWeaponRareLevelIn_0to2_range(string actionID) {
        CB_ActionData actionData = CDatabase.getActionData(actionID);
        var assets =  CActionReader.ReadWeaponAsset(actionData);

        int rawRarity = actionData.m_desc.m_rarity;
        int rarity_0_1_2 = rawRarity - 3;
        return rarity_0_1_2;
    }
}
