/*
 * Tints every child SpriteRenderer by tension. A tension change sets a tint lerped from white
 * toward 0.25 grey, and each frame that tint is multiplied by the shared AllSpriteFinalTintColor.
 */
using UnityEngine;

public class C4WeapomLottery_EnviDarkenByTensionLevel : C4WeaponLottery_AbstractTensionLevelVisualUser
{
    private SpriteRenderer[] allSpriteRenderer;

    private Color colorTintByTensionLevel = Color.white;

    protected override void Instance_OnTensionLevelChange(int newTensionLevel)
    {
        // Level 0 gives white, 1 gives 0.625 grey and 2 gives 0.25 grey; Color.Lerp clamps, so
        // higher levels stay at 0.25.
        colorTintByTensionLevel = Color.Lerp(
            Color.white,
            new Color(0.25f, 0.25f, 0.25f, 1f),
            newTensionLevel / 2f
            );
    }

    protected override void Start()
    {
        base.Start();
        allSpriteRenderer = GetComponentsInChildren<SpriteRenderer>();
    }

    private void Update()
    {

        foreach (var r in allSpriteRenderer)
        {
            r.color = colorTintByTensionLevel * CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.AllSpriteFinalTintColor;
        }
    }

}
