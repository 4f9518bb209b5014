/*
 * Shows a weapon with UI Image components. SetWeapon sets the weapon sprite and picks the base and
 * frame sprites from the CB_WeaponView base arrays by clamped rarity and weapon type.
 * SetActiveMode tints all three images and the damage text half-bright grey when inactive, and
 * passes the flag on to the cost view when one is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class CB_WeaponView_Canvas : CB_WeaponView
{
    [FoldoutGroup("Ref")]
    [SerializeField] Image baseSpRender;
    [FoldoutGroup("Ref")]
    [SerializeField] Image weaponSpRender;
    [FoldoutGroup("Ref")]
    [SerializeField] Image frameSpRender;

    public override void SetWeapon(Sprite weapon, int rarity, bool skill, string weaponType)
    {
        weaponSpRender.sprite = weapon;
        // Clamping to 1..5 keeps rarity - 1 within 0..4; for example, rarity 7 picks index 4 and
        // rarity 0 picks index 0.
        rarity = Mathf.Clamp(rarity, 1, 5);
        baseSpRender.sprite = baseSp[(rarity - 1)];
        // A weaponType matching none of the four cases leaves the frame sprite unchanged.
        switch (weaponType)
        {
            case "Sword":
                frameSpRender.sprite = SwordFrameSp[rarity - 1];
                break;
            case "Book":
                frameSpRender.sprite = BookFrameSp[rarity - 1];
                break;
            case "Bow":
                frameSpRender.sprite = BowFrameSp[rarity - 1];
                break;
            case "Wand":
                frameSpRender.sprite = WandFrameSp[rarity - 1];
                break;
        }
    }

    public override void SetActiveMode(bool active)
    {
        Color testColor = new Color(1, 1, 1, 1);
        if (!active)
        {
            testColor = new Color(0.5f, 0.5f, 0.5f, 1);
        }
        baseSpRender.color = testColor;
        frameSpRender.color = testColor;
        weaponSpRender.color = testColor;
        DamageText.Color = testColor;
        if (_costview != null)
            _costview.SetActiveMode(active);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
