/*
 * Scriptable asset holding a unit's presentation data: thumbnails in five shapes, a localized name
 * sprite, a soundboard, and the id and transform used for its full image.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class CB_UnitAsset : CScriptableObject {

    /// <summary>
    /// Odin attributes draw each sprite with a large preview, and sprites sharing a HorizontalGroup
    /// key sit side by side in the inspector.
    /// </summary>
    [InlineEditor(InlineEditorModes.LargePreview)]
    [HorizontalGroup("H1")]
    public Sprite QuadThumb;
    [InlineEditor(InlineEditorModes.LargePreview)]
    [HorizontalGroup("H1")]
    public Sprite CircleThumb;

    [InlineEditor(InlineEditorModes.LargePreview)]
    [HorizontalGroup("H2")]
    public Sprite TallThumb;
    [InlineEditor(InlineEditorModes.LargePreview)]
    [HorizontalGroup("H2")]
    public Sprite ShortThumb;

    [InlineEditor(InlineEditorModes.LargePreview)]
    [HorizontalGroup("H3")]
    public Sprite LargeThumb;

    [InlineEditor]
    public CLocalizationSprite UnitNameSprite;
    [InlineEditor]
    public CB_UnitSoundboard SoundBoard;
    public string FullImageAssetId = string.Empty;
    public Vector3 FullImageAssetPosition = Vector3.zero;
    public Vector3 FullImageAssetRotation = Vector3.zero;
    public Vector3 FullImageAssetScale = Vector3.one;

    public override List<Object> getSubObject () {
        return null;
    }

    void Start () {

    }
    void Update () {

    }
}
