/*
 * Floating damage or time-change number for a unit. SetUnitFollow attaches it to a unit view and
 * claims a stacking slot from the view's HitEffectCount, which OnDestroy gives back. LateUpdate
 * then projects the unit's centre from the battle camera into the UI camera each frame. SetDamage
 * and setTime choose the scale, text style and background, set the digits and start the spring
 * animation.
 */
using System;
using TMPro;
using UnityEngine;

public class CBUI_HitDamageEffect : MonoBehaviour
{
    public CUI_TextView textViewScript;

    public C4_SpringTextAnimation springTextAnimationScript;

    public SpriteRenderer spriteRendererBG;

    public CUI_TextViewAsset realDamageText;

    public Sprite realDamageSpriteBG;

    public CUI_TextViewAsset physicalDamageText;

    public Sprite physicalDamageSpriteBG;

    public CUI_TextViewAsset magicDamageText;

    public Sprite magicDamageSpriteBG;

    public CUI_TextViewAsset healDamageText;

    public Sprite healDamageSpriteBG;

    public CUI_TextViewAsset TimeText;

    public Sprite TimeDamageSpriteBG;

    public TextMeshPro damage;

    public Color physicalDmgInnerColor;

    public Color physicalDmgOutlineColor;

    public Color magicalDmgInnerColor;

    public Color magicalDmgOutlineCOlor;

    private CB_UnitView _unitView;

    private int beforeCount;

    public void SetUnitFollow(CB_UnitView unitView)
    {
        _unitView = unitView;
        // beforeCount is the number of effects already on this unit, and each earlier effect
        // raises this one by 80 units, so the third effect sits 160 higher.
        beforeCount = _unitView.reference.animationHelper.HitEffectCount;
        _unitView.reference.animationHelper.HitEffectCount++;
    }

    private void OnDestroy()
    {
        // Only an effect that follows a unit decrements the count, matching the increment made in
        // SetUnitFollow.
        if ((UnityEngine.Object)_unitView != (UnityEngine.Object)null)
        {
            _unitView.reference.animationHelper.HitEffectCount--;
        }
    }

    private void LateUpdate()
    {
        if ((UnityEngine.Object)_unitView != (UnityEngine.Object)null)
        {
            Vector3 position = C4CameraWorldToScreenPointDynamicResolutionSolution.WorldToScreenPointUsingRawProjectionMatrix(CSingleton<CB_Camera>.Instance.mainCamera, _unitView.hud.UnitCenter.position);
            Vector3 vector = CSingleton<CBUI_Camera>.Instance.mainCamera.ScreenToWorldPoint(position);
            // The Z offset adds 80% of the UI camera's far clip plane to the projected point.
            base.transform.position = vector + new Vector3(0f, 80f * (float)beforeCount, CSingleton<CBUI_Camera>.Instance.mainCamera.farClipPlane * 0.8f);
        }
    }

    public void SetDamage(CB_DamageInfo dam)
    {
        // Scale depends on the value: up to 100 uses 250, up to 1000 uses 300, and anything above
        // uses 400. For example, 850 damage scales to 300.
        if (dam.damage.damage <= 100)
        {
            base.transform.localScale = new Vector3(250f, 250f, 1f);
        }
        else if (dam.damage.damage <= 1000)
        {
            base.transform.localScale = new Vector3(300f, 300f, 1f);
        }
        else
        {
            base.transform.localScale = new Vector3(400f, 400f, 1f);
        }
        // Damage types outside these four cases keep the previous text asset and background.
        switch (dam.damage.damageType)
        {
            case EB_DamageType.REAL_DAMAGE:
                textViewScript.TextAsset = realDamageText;
                spriteRendererBG.sprite = realDamageSpriteBG;
                break;
            case EB_DamageType.PHYISCAL_DAMAGE:
                textViewScript.TextAsset = physicalDamageText;
                spriteRendererBG.sprite = physicalDamageSpriteBG;
                break;
            case EB_DamageType.MAGICAL_DAMAGE:
                textViewScript.TextAsset = magicDamageText;
                spriteRendererBG.sprite = magicDamageSpriteBG;
                break;
            case EB_DamageType.HEAL:
                textViewScript.TextAsset = healDamageText;
                spriteRendererBG.sprite = healDamageSpriteBG;
                break;
        }
        textViewScript.SetText(dam.damage.damage.ToString());
        springTextAnimationScript.StartAnimation(textViewScript.Digit);
    }

    public void setTime(int time)
    {
        base.transform.localScale = new Vector3(300f, 300f, 1f);
        textViewScript.TextAsset = TimeText;
        spriteRendererBG.sprite = TimeDamageSpriteBG;
        string message = string.Empty;
        // Zero and positive values get an explicit plus sign, so 0 shows "+0" and -3 shows "-3".
        if (time >= 0)
        {
            message = "+" + time;
        }
        else
        {
            message = time.ToString();
        }
        textViewScript.SetText(message);
        springTextAnimationScript.StartAnimation(textViewScript.Digit);
    }
}
