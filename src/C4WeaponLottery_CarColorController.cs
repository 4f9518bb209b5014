/*
 * Each frame sets every child SpriteRenderer's color to CarFinalTintColor, which the character
 * lottery's darken fade writes. Renderers are gathered once at Start.
 */
using UnityEngine;

public class C4WeaponLottery_CarColorController : MonoBehaviour
{
    private SpriteRenderer[] allSpriteRenderer;

    protected void Start()
    {
        allSpriteRenderer = GetComponentsInChildren<SpriteRenderer>();
    }

    private void Update()
    {

        foreach (var r in allSpriteRenderer)
        {
            r.color = CSingleton<C4WeaponLotteryGraphicsEffectController>.Instance.CarFinalTintColor;
        }
    }
}
