/*
 * Scriptable asset mapping sound ids to audio clips for a unit: the constants name the standard
 * ids, each entry picks one of them or a custom id, and lookups collect entries by id and can pick
 * one at random.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class CB_UnitSoundboard : CScriptableObject {

    public const string SOUND_DEFAULT = "Default";
    public const string SOUND_TURN_START = "Turn Start";
    public const string SOUND_ATTACK = "Attack";
    public const string SOUND_DAMAGE = "Damage";
    public const string SOUND_TARGET_DEAD = "Target Dead";
    public const string SOUND_DEAD = "Dead";
    public const string SOUND_HIT = "Hit";
    public const string SOUND_HEAL = "Heal";
    public const string SOUND_CUSTOM = "Custom";
    public const string SOUND_VICTORY = "Victory";
    public const string SOUND_CHAR_ULTIMATE = "Char Ultimate";

    public const string SOUND_SHORT_LIGHT_ATTACK = "Short Light Attack";
    public const string SOUND_SHORT_HEAVY_ATTACK = "Short Heavy Attack";

    public const string SOUND_CHANNELING_START = "Channeling Start";

    public List<SoundboardData> Soundboard = new List<SoundboardData>();

    public override List<Object> getSubObject () {
        return null;
    }

    [System.Serializable]
    public class SoundboardData {
        /// <summary>
        /// Builds a new array of the fourteen standard ids on each read; Odin's ValueDropdown uses
        /// it to fill the Id field's choices.
        /// </summary>
        public static string[] AllIds {
            get {
                return new string[] {
                        SOUND_DEFAULT,
                        SOUND_TURN_START,
                        SOUND_ATTACK,
                        SOUND_DAMAGE,
                        SOUND_TARGET_DEAD,
                        SOUND_DEAD,
                        SOUND_HIT,
                        SOUND_HEAL,
                        SOUND_CUSTOM,
                        SOUND_VICTORY,
                        SOUND_CHAR_ULTIMATE,
                        SOUND_SHORT_LIGHT_ATTACK,
                        SOUND_SHORT_HEAVY_ATTACK,
                        SOUND_CHANNELING_START
                };
            }

        }

        [ValueDropdown("AllIds")]
        [HideLabel]
        [BoxGroup("G/Left")]
        [HorizontalGroup("G")]
        public string Id;
        /// <summary>
        /// Shown in the inspector only while Id is the Custom constant.
        /// </summary>
        [HideLabel]
        [ShowIf("IsCustomId", true)]
        [BoxGroup("G/Left")]
        public string CustomId;
        [HideLabel]
        [InlineEditor(InlineEditorModes.SmallPreview)]
        [HorizontalGroup("G")]
        public AudioClip Audio;
        public bool IsCustomId () {
            return Id == SOUND_CUSTOM;
        }
        /// <summary>
        /// An entry with Id Custom is matched by its CustomId instead, so an entry whose CustomId
        /// is "Roar" is found by "Roar", not by "Custom".
        /// </summary>
        public string GetId () {
            if (IsCustomId()) {
                return CustomId;
            }
            return Id;
        }
    }

    public AudioClip GetRandomClipById (string id) {
        List<SoundboardData> list = GetAllClipById(id);
        // Random.Range with int bounds excludes the upper one, so with two matching entries it
        // picks index 0 or 1; no match gives null.
        if (list.Count == 0) {
            return null;
        }
        return list[Random.Range(0, list.Count)].Audio;
    }

    public List<SoundboardData> GetAllClipById (string id) {
        // Returns a new list in Soundboard order, empty when nothing matches.
        List<SoundboardData> datas = new List<SoundboardData>();
        for (int i = 0; i < Soundboard.Count; i++) {
            if (Soundboard[i].GetId() == id) {
                datas.Add(Soundboard[i]);
            }
        }
        return datas;
    }
}
