/*
 * Stores a unit's victory pose prefab and a list of named face textures that can be looked up or
 * replaced by name at run time, with Odin attributes laying out each entry in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using System;

public class CB_UnitViewAsset : CScriptableObject {
    [Serializable]
    public class FaceData : System.Object {
        public const string FACE_DEFAULT = "Default";
        public const string FACE_DAMAGED = "Damaged";
        public const string FACE_CUSTOM = "Custom"; 
        public const string FACE_CLOSEEYE = "CloseEye";
        public const string FACE_SKINONLY = "SkinOnly";

        /// <summary>
        /// Feeds the FaceName dropdown and builds a new array on each call.
        /// </summary>
        public static string[] AllNames { get { return new string[] {
            FACE_DEFAULT,
            FACE_DAMAGED,
            FACE_CUSTOM,
            FACE_CLOSEEYE,
            FACE_SKINONLY
            }; } }

        [BoxGroup("G/Left", false), HideLabel]
        [ValueDropdown("AllNames"), HorizontalGroup("G")]
        public string FaceName;
        [BoxGroup("G/Left", false), HideLabel]
        [ShowIf("IsCustomName")]
        public string CustomName;
        public bool IsCustomName() { return FaceName == FACE_CUSTOM; }
        /// <summary>
        /// Resolved name used for lookups: CustomName when FaceName is "Custom", otherwise
        /// FaceName.
        /// </summary>
        public string GetName() {
            if (IsCustomName())
                return CustomName;
            return FaceName;
        }

        [HideLabel, HorizontalGroup("G")]
        [InlineEditor(InlineEditorModes.LargePreview)]
        public Texture Texture;
    }

    public GameObject VictoryPosePerfab;
    public List<FaceData> Faces = new List<FaceData>();

    /// <summary>
    /// Replaces the texture of the first face whose resolved name matches. If none matches, it
    /// appends a Custom entry with that name.
    /// </summary>
    public void SetFaceData(string name, Texture t) {
        for (int i = 0; i < Faces.Count; i++) {
            if (Faces[i].GetName() == name) {
                Faces[i].Texture = t;
                return;
            }
        }

        FaceData fd = new FaceData();
        fd.FaceName = FaceData.FACE_CUSTOM;
        fd.CustomName = name;
        fd.Texture = t;
        Faces.Add(fd);
    }

    /// <summary>
    /// Returns the first match's texture, or null when no face has that name.
    /// </summary>
    public Texture GetFace(string name) {
        for (int i = 0; i < Faces.Count; i++) {
            if (Faces[i].GetName() == name) {
                return Faces[i].Texture;
            }
        }
        return default(Texture);
    }

    public override List<UnityEngine.Object> getSubObject() {
        return null;
    }
}
