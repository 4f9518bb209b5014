// The UI's and audio's parts (M3, F13): the global manager's default sounds (the buttons' and the error notice's), the buttons' sounds, the lobby's bobbing badges, stage map, forge lists' mask areas and camera tilt, and the UI cameras' tap effect.
using UnityEngine;
using UnityEngine.UI;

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

    // A sound on each button under root, of the kind written for it: CUI_ButtonSound on a
    // CUI_Button (down, click, up), CUI_UGUIButtonSound on a UI Button (down, click, up).
    static void ButtonSounds(GameObject root)
    {
        var button = root.GetComponent<CUI_Button>();
        if (button != null)
            root.AddComponent<CUI_ButtonSound>().button = button;
        var ui = root.GetComponent<Button>();
        if (ui != null)
            root.AddComponent<CUI_UGUIButtonSound>().button = ui;
        foreach (Transform child in root.transform)
            ButtonSounds(child.gameObject);
    }

    // The bottom menu's "New" badges bob in step (CUI_InPhaseAnimation): 10 up and back each
    // second, their scale kept.
    static void NewBadges(CL_BottomMenu bottom)
    {
        foreach (string badge in new[] { "_missionNew", "_teamNew", "_forgeNew", "_gachaNew", "_Tab2New", "_Tab3New" })
        {
            var bob = ((GameObject)Serialized(bottom, badge)).AddComponent<CUI_InPhaseAnimation>();
            bob.Moventment = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            bob.Length = 1;
            bob.PositionOffset = new Vector3(0, 10, 0);
            bob.ScaleOffset = Vector3.one;
        }
    }

    // The stage select's map (CL_StageSelect_MapController, the stage list's map): a drag on it
    // moves it, with its location icons, up to 500 each way.
    static CL_StageSelect_MapController MapController(GameObject map)
    {
        map.AddComponent<BoxCollider>();
        var controller = map.AddComponent<CL_StageSelect_MapController>();
        controller.trs = map.AddComponent<RectTransform>();
        return controller;
    }

    // The area a forge list's weapon cards are masked to (C4SpriteRendererMaskArea): while it is
    // enabled its renderer draws with a stencil-write-only material that writes 77.
    static void MaskArea(GameObject list)
    {
        var area = Child(list, "MaskArea");
        var mask = area.AddComponent<C4SpriteRendererMaskArea>();
        mask.areaToWrite = area.AddComponent<SpriteRenderer>();
        Serialize(mask, "stencilWriteOnlyShader", Shader.Find("Hidden/IxriTro/ScriptingUse/StencilWriteOnly"));
    }

    // The lobby camera turns a little with the device's tilt (CL_CameraGyroControl): between the
    // rig, which the store's pages move and turn, and its camera, which the rig aims at its
    // target, so the tilt swings the camera about the target.
    static void Gyro(CB_Camera rig)
    {
        var gyro = Child(rig.gameObject, "Gyro").AddComponent<CL_CameraGyroControl>();
        rig.mainCamera.transform.SetParent(gyro.transform, false);
    }

    // A UI camera's tap effect (C4Spawn2DParticleOnClick): a press spawns a copy of the burst at
    // the pointer (it plays for 0.5 s and goes with its last particles, about a second in all),
    // and the trail follows the pointer while the button is held. Both on the UI layer the camera
    // draws.
    static void TapEffect(Camera camera)
    {
        var tap = camera.gameObject.AddComponent<C4Spawn2DParticleOnClick>();
        tap.onScreenParticlePrefab = Child(camera.gameObject, "TapBurst");
        tap.onScreenParticlePrefab.layer = UILayer;
        OneShot(tap.onScreenParticlePrefab, 0.5f);
        tap.onHoldParticle = Child(camera.gameObject, "TapTrail").AddComponent<ParticleSystem>();
        tap.onHoldParticle.gameObject.layer = UILayer;
    }
}
