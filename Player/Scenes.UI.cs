// The UI's and audio's parts (M3, F13): the global manager's default sounds (the buttons' and the error notice's).
using UnityEngine;

public static partial class Scenes
{
    // A blank clip per id the global manager's default sounds are asked for: a button's down,
    // click and up (CUI_ButtonSound, CUI_UGUIButtonSound) and the battle's error notice
    // (CBUI_ErrorMessage). They are custom ids, as the board's inspector takes ids outside its list.
    static void DefaultSounds(CB_UnitSoundboard board)
    {
        foreach (string id in new[] { CAudioManager.BUTTON_DOWN, CAudioManager.BUTTON_CLICK, CAudioManager.BUTTON_UP, "Error" })
            board.Soundboard.Add(new CB_UnitSoundboard.SoundboardData { Id = CB_UnitSoundboard.SOUND_CUSTOM, CustomId = id, Audio = Named(new AudioClip(), "_sound_" + id) });
    }
}
