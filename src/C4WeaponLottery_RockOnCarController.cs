/*
 * Controls a rock sprite on the car. SwitchToTexture swaps its sprite by index into allRockState.
 * ShackOnce starts a shake of about one second whose amplitude falls off linearly, scaled by
 * shackIntensity and by a tension multiplier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C4WeaponLottery_RockOnCarController : C4WeaponLottery_AbstractTensionLevelVisualUser
{
    public SpriteRenderer rock;

    public List<Sprite> allRockState;

    public float shackIntensity = 1f;
    private float currentTensionMultiplier = 1f;

    public void ShackOnce()
    {
        StartCoroutine(ShackCoroutine());
    }

    public void SwitchToTexture(int index)
    {
        // An index outside allRockState makes the list indexer throw.
        rock.sprite = allRockState[index];
    }

    protected override void Instance_OnTensionLevelChange(int newTensionLevel)
    {
        // Level 0 gives 1, level 1 gives 4 and level 2 gives 7.
        currentTensionMultiplier = 1f + newTensionLevel * 3f;
    }

    private IEnumerator ShackCoroutine()
    {
        float shackIntensityOverTime = 1f;
        // If a shake is started while another runs, the new one reads the already offset position
        // as its rest point.
        Vector3 originalLocalPos = rock.transform.localPosition;

        // The tension multiplier is sampled once, so a tension change during a shake does not
        // alter it.
        float finalShackIntensityInput = shackIntensity * currentTensionMultiplier;

        Vector3 randomOffset;
        while (shackIntensityOverTime > 0f)
        {
            randomOffset.x = Random.Range(-1f, 1f) * shackIntensityOverTime * finalShackIntensityInput;
            randomOffset.y = Random.Range(-1f, 1f) * shackIntensityOverTime * finalShackIntensityInput;
            randomOffset.z = Random.Range(-1f, 1f) * shackIntensityOverTime * finalShackIntensityInput;
            rock.transform.localPosition = originalLocalPos + randomOffset;

            yield return null;
            // Falls by real frame time from 1, so the shake lasts about one second.
            shackIntensityOverTime -= Time.deltaTime;
        }
        rock.transform.localPosition = originalLocalPos;
    }

    // Use this for initialization
    void Start()
    {
        // Calls the base Start so the tension handler gets subscribed.
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
