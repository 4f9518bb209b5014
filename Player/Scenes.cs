// The scene and prefab stand-ins: the objects each scene holds that the code looks up or has serialized, with blank art.
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

// Partial: each scene group has its own file (Scenes.<group>.cs) and a line in Register.
public static partial class Scenes
{
    static GameObject s_MessageBox;

    public static void Register()
    {
        s_Cells = 0;
        SharedGraphicsResources();
        s_MessageBox = MessageBoxPrefab();
        EngineHost.RegisterScene("Title", Title);
        EngineHost.RegisterScene("InterScene", () => { });
        BattlePrefabs();
        SettingsPrefabs();
        EngineHost.RegisterAsset("_BattleSystem", BattleSystem());
        EngineHost.RegisterScene("Battle_c00", Battle);
        EngineHost.RegisterScene("Tutorial_c00", Tutorial);
        EngineHost.RegisterScene("BattleResult", BattleResult);
        EngineHost.RegisterScene("Victory_c00", Victory);
        LobbyPrefabs();
        EngineHost.RegisterScene("Lobby", Lobby);
        EngineHost.RegisterScene("WeaponStoreA_001 v7", WeaponStore);
        LotteryAssets();
        EngineHost.RegisterScene("LotteryCharacterPage", LotteryCharacterPage);
        EngineHost.RegisterScene("LotteryWeaponPage", LotteryWeaponPage);
        s_PrefabCells = s_Cells;
    }

    // The first scene: the global manager with its managers, the title, and the device report
    // sent at the start (G19).
    static void Title()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        GlobalManager(CGlobalManager.Page.Menu);
        new GameObject("HardwareInfo").AddComponent<C4CollectHardwareInfoOnAppStart>();

        var title = new GameObject("Title").AddComponent<CTitleManager>();
        title.start = Localized(title.gameObject, "start", "Title", "Start");
        title.connecting = Localized(title.gameObject, "connecting", "Title", "Connecting");
        title.connecting.SetActive(false);
    }

    // The global manager with its managers. Every scene holds one, as the editor plays any scene:
    // the first to wake stays (DontDestroyOnLoad) and later copies destroy themselves.
    static CGlobalManager GlobalManager(CGlobalManager.Page page)
    {
        s_Cells = s_PrefabCells;
        var global = new GameObject("GlobalManager");
        var manager = global.AddComponent<CGlobalManager>();
        manager.SaveManager = Child(global, "SaveManager").AddComponent<CSaveManager>();
        manager.PlayerInfo = Child(global, "PlayerInfo").AddComponent<CPlayerInfo>();

        var audio = Child(global, "AudioManager").AddComponent<CAudioManager>();
        audio.audioSource = Child(audio.gameObject, "SFX").AddComponent<AudioSource>();
        audio.audioSource_Voice = Child(audio.gameObject, "Voice").AddComponent<AudioSource>();
        audio.audioMixer = new AudioMixer();
        audio.DefaultSound = ScriptableObject.CreateInstance<CB_UnitSoundboard>();
        DefaultSounds(audio.DefaultSound);
        manager.AudioManager = audio;

        // Off until a scene change fades it in.
        var loading = Child(global, "Loading");
        loading.SetActive(false);
        manager.Loading = loading.AddComponent<CLoadingScreen>();
        manager.Loading.BlackScreen = Child(loading, "BlackScreen").AddComponent<SpriteRenderer>();
        manager.Loading.BlackScreen.color = new Color(0, 0, 0, 0);
        // The loading screen's cock along its bottom, the further right the wider the screen (to
        // 16:9).
        Child(loading, "Cock").AddComponent<CLoadingScreen_Cock>();

        var overlay = Child(global, "UIOverlay");
        manager.UIOverlay = overlay.AddComponent<CUI_OverlayManager>();
        Serialize(manager.UIOverlay, "overlayitemParent", Child(overlay, "Items").transform);

        manager.UIUtility = Child(global, "UIUtility").AddComponent<CUI_Utility>();
        Serialize(manager.UIUtility, "MessageBoxPerfab", s_MessageBox);
        manager.Coroutine = Child(global, "Coroutine").AddComponent<CB_Coroutine>();

        var database = Child(global, "Database").AddComponent<CDatabase>();
        database.UnitDatabase = Resources.Load<CB_Database_Unit>("_db_unit");
        database.ActionDatabse = Resources.Load<CB_Database_Action>("_db_action");
        database.LevelDatabase = Resources.Load<CB_Database_Level>("_db_level");
        database.BuffDatabase = Resources.Load<CB_Database_Buff>("_db_buff");
        database.ActionAnimationDatabase = Resources.Load<CB_Database_ActionAnimation>("_db_actionanimation");
        database.ItemDatabase = Resources.Load<CB_Database_Item>("_db_item");
        database.RecipeDatabase = Resources.Load<CB_Database_Recipe>("_db_recipe");
        database.ChapterDatabase = Resources.Load<CB_Database_Chapter>("_db_chapter");
        Serialize(manager, "database", database);

        var team = Child(global, "BattleParam").AddComponent<CB_TeamDataBehaviour>();
        ((CGlobalManager.CBattleScene)Serialized(manager, "battle")).BattleParam.teamData = new[] { team };
        manager.page = page;
        return manager;
    }

    // The message box (CUI_MessageBox): its text, the OK / YES / NO buttons and the animator.
    static GameObject MessageBoxPrefab()
    {
        var prefab = EngineHost.NewPrefab("MessageBox");
        var box = prefab.AddComponent<CUI_MessageBox>();
        Serialize(box, "anim", prefab.AddComponent<Animator>());
        Serialize(box, "Message", Child(prefab, "Message").AddComponent<Text>());
        Serialize(box, "Ok", Localized(prefab, "Ok", "MessageBox", "Ok").AddComponent<Button>());
        Serialize(box, "Yes", Localized(prefab, "Yes", "MessageBox", "Yes").AddComponent<Button>());
        Serialize(box, "No", Localized(prefab, "No", "MessageBox", "No").AddComponent<Button>());
        ButtonSounds(prefab);
        LayOut(prefab);
        return prefab;
    }

    // The UI layer the UI cameras draw (and find the pointer's colliders on); the 3D cameras leave it.
    const int UILayer = 5;

    // The UI camera (CBUI_Camera): orthographic, a unit a pixel of the 1080-line screen, over the
    // 3D camera, drawing the UI layer only; the UI sits around the origin in front of it.
    static CBUI_Camera UICamera()
    {
        var ui = new GameObject("UICamera").AddComponent<CBUI_Camera>();
        ui.mainCamera = ui.gameObject.AddComponent<Camera>();
        ui.mainCamera.orthographic = true;
        ui.mainCamera.orthographicSize = 540;
        ui.mainCamera.depth = 1;
        ui.mainCamera.clearFlags = CameraClearFlags.Depth;
        ui.mainCamera.cullingMask = 1 << UILayer;
        ui.transform.position = new Vector3(0, 0, -500);
        TapEffect(ui.mainCamera);
        return ui;
    }

    // Puts the parts under root a pointer presses (a collider, a UI control) on the UI layer, and
    // gives each that no builder placed its own spot on the UI camera's screen, so that the
    // pointer over it meets it alone: cells 20 pixels apart in the top left corner, above the 3D
    // view's field and left of the list items the code places further right.
    static void LayOut(GameObject root)
    {
        OnUILayer(root, false);
        if (root.transform.localPosition == Vector3.zero && (root.GetComponent<Collider>() != null || root.GetComponent<Selectable>() != null))
        {
            int cell = s_Cells++ % 160;
            root.transform.position = new Vector3(-950 + 20 * (cell % 40), 520 - 20 * (cell / 40), 0);
        }
        foreach (Transform child in root.transform)
            LayOut(child.gameObject);
    }

    // The next cell; the scenes' parts take theirs after the prefabs' ones.
    static int s_Cells, s_PrefabCells;

    // The parts a pointer presses (a collider, a UI control) of a part of the UI or a prefab it
    // instantiates on the UI layer, where the UI camera finds them; the drawn parts keep theirs.
    static void OnUILayer(GameObject part, bool children = true)
    {
        if (part.GetComponent<Collider>() != null || part.GetComponent<Selectable>() != null)
            part.layer = UILayer;
        if (children)
            foreach (Transform child in part.transform)
                OnUILayer(child.gameObject);
    }

    // A child object (parented before it gets components, as a prefab's children must be).
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject Label(GameObject parent, string name, string text)
    {
        var go = Child(parent, name);
        go.AddComponent<Text>().text = text;
        return go;
    }

    // A label whose text the localization data gives by its key path (CLocalization_UIText), in
    // the player's language when it is enabled and on LanguageChanged.
    static GameObject Localized(GameObject parent, string name, params string[] key)
    {
        var go = Child(parent, name);
        var label = go.AddComponent<CLocalization_UIText>();
        label.text = go.AddComponent<Text>();
        label.stringId = key;
        return go;
    }

    // A private [SerializeField] field, set as the inspector sets it.
    static void Serialize(object target, string field, object value)
    {
        Field(target, field).SetValue(target, value);
    }

    static object Serialized(object target, string field)
    {
        return Field(target, field).GetValue(target);
    }

    static FieldInfo Field(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
}
