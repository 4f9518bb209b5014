/*
 * Exposes player options as static properties backed by PlayerPrefs, grouped into language,
 * graphics, gameplay and audio. Language is cached in a static field after its first read; every
 * other property reads and writes PlayerPrefs on each access. Missing keys are handled at read
 * time. Language is seeded from the system language, gameplay and audio keys get fixed defaults,
 * and graphics keys make the graphics setting singleton reset to its default preset before the
 * read. Booleans are stored as ints, 1 for true and 0 for false.
 */
using UnityEngine;

public class CPlayerSetting
{
    /// <summary>
    /// Cache of the language code. A null or empty value means not yet loaded, so the getter goes
    /// to PlayerPrefs.
    /// </summary>
    private static string _Language;

    public static string Language
    {
        get
        {
            // Any empty cached value, including one set through the setter, sends the read back to
            // PlayerPrefs. If the stored value is empty too, empty is returned and the lookup
            // repeats on the next read.
            if (string.IsNullOrEmpty(_Language))
            {
                if (!PlayerPrefs.HasKey("Language2"))
                {
                    // Any of the three Chinese system languages seeds "zh-tw", and every other
                    // language seeds "en". The seed is written only while the key is missing, so a
                    // later change of system language is not picked up.
                    if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseTraditional || Application.systemLanguage == SystemLanguage.ChineseSimplified)
                    {
                        PlayerPrefs.SetString("Language2", "zh-tw");
                    }
                    else
                    {
                        PlayerPrefs.SetString("Language2", "en");
                    }
                }
                _Language = PlayerPrefs.GetString("Language2");
            }
            return _Language;
        }
        set
        {
            if (!PlayerPrefs.HasKey("Language2"))
            {
                PlayerPrefs.SetString("Language2", "none");
            }
            // PlayerPrefs and the cache are updated together, so the getter returns the new value
            // without another lookup.
            PlayerPrefs.SetString("Language2", value);
            _Language = value;
        }
    }

    public class GraphicsSetting
    {
        /// <summary>
        /// These are the PlayerPrefs key names. Renaming one makes existing saves look unset, which
        /// sends its getter into the default reset.
        /// </summary>
        private const string playerPrefString_Graphics_MasterQualityPreset = "Graphics_MasterPreset";
        /// <summary>
        /// This key stores the ShouldCap30Fps flag as 1 or 0.
        /// </summary>
        private const string playerPrefString_Graphics_TargetFPS = "Graphics_TargetFPS";
        private const string playerPrefString_Graphics_OverallResolutionPreset = "Graphics_OverallResolutionPreset";
        private const string playerPrefString_Graphics_MSAA = "Graphics_MSAA";
        private const string playerPrefString_Graphics_MiscSettingPreset = "Graphics_MiscSettingPreset";


        public static C4_GraphicsSettingForPlayer.MasterQualityPreset MasterQualityPreset
        {
            get
            {
                // When the key is missing, the graphics singleton's default reset runs first. The
                // read below then takes whatever that reset stored, or 0 if the key is still
                // unset, since GetInt returns 0 for a missing key.
                if (!PlayerPrefs.HasKey(playerPrefString_Graphics_MasterQualityPreset))
                {
                    Debug.LogWarning("can't find key " + playerPrefString_Graphics_MasterQualityPreset + " in save file, set default in save file now");
                    CSingleton<C4_GraphicsSettingForPlayer>.Instance.ResetToDefaultQualityPresetByUI();

                }
                // The stored int is cast without a range check, so a number with no matching
                // member comes back as an unnamed enum value.
                return (C4_GraphicsSettingForPlayer.MasterQualityPreset)PlayerPrefs.GetInt(playerPrefString_Graphics_MasterQualityPreset);

            }
            set
            {
                // Only this key is written; the other graphics keys keep their stored values.
                PlayerPrefs.SetInt(playerPrefString_Graphics_MasterQualityPreset, (int)value);
            }
        }


        public static C4_GraphicsSettingForPlayer.OverallResolutionPreset OverallResolutionPreset
        {
            get
            {

                // Uses the same missing-key path as MasterQualityPreset, triggering the full
                // default reset, not just this key.
                if (!PlayerPrefs.HasKey(playerPrefString_Graphics_OverallResolutionPreset))
                {
                    Debug.LogWarning("can't find key " + playerPrefString_Graphics_OverallResolutionPreset + " in save file, set default in save file now");
                    CSingleton<C4_GraphicsSettingForPlayer>.Instance.ResetToDefaultQualityPresetByUI();
                }
                return (C4_GraphicsSettingForPlayer.OverallResolutionPreset)PlayerPrefs.GetInt(playerPrefString_Graphics_OverallResolutionPreset);
            }
            set
            {
                PlayerPrefs.SetInt(playerPrefString_Graphics_OverallResolutionPreset, (int)value);

            }
        }


        public static bool ShouldCap30Fps
        {
            get
            {

                if (!PlayerPrefs.HasKey(playerPrefString_Graphics_TargetFPS))
                {
                    Debug.LogWarning("can't find key " + playerPrefString_Graphics_TargetFPS + " in save file, set default in save file now");
                    CSingleton<C4_GraphicsSettingForPlayer>.Instance.ResetToDefaultQualityPresetByUI();
                }
                // Only a stored 1 reads as true; 0 or any other number reads as false.
                return PlayerPrefs.GetInt(playerPrefString_Graphics_TargetFPS) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(playerPrefString_Graphics_TargetFPS, value ? 1 : 0);
            }
        }



        public static C4_MSAA_Manager.MSAAQuality MSAA
        {
            get
            {
                // Uses the same missing-key reset and unchecked enum cast as the other graphics
                // properties.
                if (!PlayerPrefs.HasKey(playerPrefString_Graphics_MSAA))
                {
                    Debug.LogWarning("can't find key " + playerPrefString_Graphics_MSAA + " in save file, set default in save file now");
                    CSingleton<C4_GraphicsSettingForPlayer>.Instance.ResetToDefaultQualityPresetByUI();
                }

                return (C4_MSAA_Manager.MSAAQuality)PlayerPrefs.GetInt(playerPrefString_Graphics_MSAA);
            }
            set
            {
                PlayerPrefs.SetInt(playerPrefString_Graphics_MSAA, (int)value);
            }
        }

        // not sure if we should allow player to change misc graphics setting in game, but put this here anyway
        public static C4_GraphicsSettingForPlayer.MiscQualityPreset MiscQualityPreset
        {
            get
            {
                // Uses the same missing-key reset and unchecked cast as the other graphics
                // properties.
                if (!PlayerPrefs.HasKey(playerPrefString_Graphics_MiscSettingPreset))
                {
                    Debug.LogWarning("can't find key " + playerPrefString_Graphics_MiscSettingPreset + " in save file, set default in save file now");
                    CSingleton<C4_GraphicsSettingForPlayer>.Instance.ResetToDefaultQualityPresetByUI();
                }
                return (C4_GraphicsSettingForPlayer.MiscQualityPreset)PlayerPrefs.GetInt(playerPrefString_Graphics_MiscSettingPreset);
            }
            set
            {
                PlayerPrefs.SetInt(playerPrefString_Graphics_MiscSettingPreset, (int)value);
            }
        }
    }

    public class GameSetting
    {
        public static float GameSpeed
        {
            get
            {
                // A missing speed key is seeded with 1 before the read, so a first read returns 1.
                // No range is enforced on read or write.
                if (!PlayerPrefs.HasKey("GameSetting_GameSpeedF"))
                {
                    PlayerPrefs.SetFloat("GameSetting_GameSpeedF", 1);
                }
                return PlayerPrefs.GetFloat("GameSetting_GameSpeedF");
            }
            set
            {
                if (!PlayerPrefs.HasKey("GameSetting_GameSpeedF"))
                {
                    PlayerPrefs.SetFloat("GameSetting_GameSpeedF", 1);
                }
                PlayerPrefs.SetFloat("GameSetting_GameSpeedF", value);

            }
        }

        // toggle
        public static bool AutoMoveConfirm
        {
            get
            {
                // Defaults to off, since a missing key is stored as 0 first. Only a stored 1 reads
                // as true.
                if (!PlayerPrefs.HasKey("GameSetting_AutoMoveConfirm"))
                {
                    PlayerPrefs.SetInt("GameSetting_AutoMoveConfirm", 0);
                }
                return PlayerPrefs.GetInt("GameSetting_AutoMoveConfirm") == 1;
            }
            set
            {
                if (!PlayerPrefs.HasKey("GameSetting_AutoMoveConfirm"))
                {
                    PlayerPrefs.SetInt("GameSetting_AutoMoveConfirm", 0);
                }
                PlayerPrefs.SetInt("GameSetting_AutoMoveConfirm", value ? 1 : 0);

            }
        }

        public static bool ShowWeaponInfoInControl
        {
            get
            {
                // Follows the same scheme as AutoMoveConfirm and also defaults to off.
                if (!PlayerPrefs.HasKey("GameSetting_ShowWeaponInfoInControl"))
                {
                    PlayerPrefs.SetInt("GameSetting_ShowWeaponInfoInControl", 0);
                }
                return PlayerPrefs.GetInt("GameSetting_ShowWeaponInfoInControl") == 1;
            }
            set
            {
                if (!PlayerPrefs.HasKey("GameSetting_ShowWeaponInfoInControl"))
                {
                    PlayerPrefs.SetInt("GameSetting_ShowWeaponInfoInControl", 0);
                }
                PlayerPrefs.SetInt("GameSetting_ShowWeaponInfoInControl", value ? 1 : 0);

            }
        }
    }

    public class AudioSetting
    {
        public static float MusicVolume
        {
            get
            {
                // Volumes default to 1 on first read and are stored exactly as given, with no
                // clamping to 0..1.
                if (!PlayerPrefs.HasKey("AudioSetting_MusicVolume"))
                {
                    PlayerPrefs.SetFloat("AudioSetting_MusicVolume", 1);
                }
                return PlayerPrefs.GetFloat("AudioSetting_MusicVolume");
            }
            set
            {
                if (!PlayerPrefs.HasKey("AudioSetting_MusicVolume"))
                {
                    PlayerPrefs.SetFloat("AudioSetting_MusicVolume", 1);
                }
                PlayerPrefs.SetFloat("AudioSetting_MusicVolume", value);
            }
        }

        public static float VoiceVolume
        {
            get
            {
                // Uses the same default of 1 and unclamped storage as MusicVolume.
                if (!PlayerPrefs.HasKey("AudioSetting_VoiceVolume"))
                {
                    PlayerPrefs.SetFloat("AudioSetting_VoiceVolume", 1);
                }
                return PlayerPrefs.GetFloat("AudioSetting_VoiceVolume");
            }
            set
            {
                if (!PlayerPrefs.HasKey("AudioSetting_VoiceVolume"))
                {
                    PlayerPrefs.SetFloat("AudioSetting_VoiceVolume", 1);
                }
                PlayerPrefs.SetFloat("AudioSetting_VoiceVolume", value);
            }
        }

        public static float SFXVolume
        {
            get
            {
                // Uses the same default of 1 and unclamped storage as MusicVolume.
                if (!PlayerPrefs.HasKey("AudioSetting_SFXVolume"))
                {
                    PlayerPrefs.SetFloat("AudioSetting_SFXVolume", 1);
                }
                return PlayerPrefs.GetFloat("AudioSetting_SFXVolume");
            }
            set
            {
                if (!PlayerPrefs.HasKey("AudioSetting_SFXVolume"))
                {
                    PlayerPrefs.SetFloat("AudioSetting_SFXVolume", 1);
                }
                PlayerPrefs.SetFloat("AudioSetting_SFXVolume", value);
            }
        }
    }
}
