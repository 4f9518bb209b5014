/*
 * Shows a weapon with SpriteRenderers and adds a frame base layer. SetWeapon derives one index and
 * uses it for the base, frame base and per-type frame sprites. SetActiveMode greys all four
 * renderers and the damage text when inactive, and passes the flag on to the cost view when one is
 * set.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class CB_WeaponView_Sprite : CB_WeaponView
{
    [FoldoutGroup("Ref")]
    [SerializeField] SpriteRenderer baseSpRender;
    [FoldoutGroup("Ref")]
    [SerializeField] SpriteRenderer weaponSpRender;
    [FoldoutGroup("Ref")]
    [SerializeField] SpriteRenderer frameBaseSpRender;
    [FoldoutGroup("Ref")]
    [SerializeField] SpriteRenderer frameSpRender;

    public override void SetWeapon(Sprite weapon, int rarity, bool skill, string weaponType)
    {
        rarity = Mathf.Clamp(rarity, 1, 5);
        int index = 1;
        // Skill weapons use index 5, past the five rarity slots, so each sprite array needs at
        // least six entries. Otherwise rarity 1..5 gives index 0..4; for example, rarity 3 gives
        // 2.
        if (skill)
        {
            index = 5;
        }
        else
        {
            index = rarity - 1;
        }
        weaponSpRender.sprite = weapon;
        baseSpRender.sprite = baseSp[(index)];
        frameBaseSpRender.sprite = FrameBaseSp[(index)];
        // A weaponType matching none of the four cases leaves the frame sprite unchanged.
        switch (weaponType)
        {
            case "Sword":
                frameSpRender.sprite = SwordFrameSp[index];
                break;
            case "Book":
                frameSpRender.sprite = BookFrameSp[index];
                break;
            case "Bow":
                frameSpRender.sprite = BowFrameSp[index];
                break;
            case "Wand":
                frameSpRender.sprite = WandFrameSp[index];
                break;
        }
    }

    public override void SetActiveMode(bool active)
    {
        Color testColor = new Color(1, 1, 1, 1);
        if(!active)
        {
            testColor = new Color(0.5f, 0.5f, 0.5f, 1);
        }
        baseSpRender.color = testColor;
        frameSpRender.color = testColor;
        weaponSpRender.color = testColor;
        frameBaseSpRender.color = testColor;
        DamageText.Color = testColor;
        if (_costview != null)
            _costview.SetActiveMode(active);
    }
}
