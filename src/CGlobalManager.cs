/*
 * Keeps one object alive across scene loads and gives static access to its manager components, its
 * database and four scene loaders. Awake makes the first instance the singleton, and the static
 * properties read that instance. Each loader runs its load as a coroutine on the singleton. The
 * coroutine waits for the loading screen's FadeIn, calls KillAllCoroutine on the shared Coroutine
 * component, switches to "InterScene", collects garbage, waits a frame, and then loads its target
 * scene asynchronously. A loading flag makes a second load call do nothing while one is running.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CGlobalManager : MonoBehaviour {
    //インスタンス
    static CGlobalManager g_instance;
    //インスタンスの取得
    public static CGlobalManager Instance { get { return g_instance; } }
    //インスタンスのゲームオブジェクトの取得
    static GameObject g_gameObject;

    [Title("Managers")]
    public CSaveManager SaveManager;
    public CPlayerInfo PlayerInfo;
    public CAudioManager AudioManager;
    public CLoadingScreen Loading;
    public CUI_OverlayManager UIOverlay;
    public CUI_Utility UIUtility;
    public CB_Coroutine Coroutine;

    [SerializeField]
    CDatabase database;

    /// <summary>
    /// The GameObject is cached on first access. Reading this before Awake has set g_instance
    /// throws a NullReferenceException.
    /// </summary>
    public static GameObject InstanceGameObject {
        get {
            if (g_gameObject == null) {
                g_gameObject = g_instance.gameObject;
            }
            return g_gameObject;
        }
    }

    /// <summary>
    /// 起動時に１度だけ処理される
    /// </summary>
    void Awake() {
        // The first instance to wake becomes the singleton. Any later copy destroys its own
        // GameObject, so only the first one survives. The check against this stops the singleton
        // from destroying itself if Awake runs on it again.
        if (g_instance == null) {
            // アプリケーション内で唯一のインスタンス
            g_instance = this;

            // 破棄しないようにする
            DontDestroyOnLoad(this);
            // 破棄しないようにする(gameObjectはリセットしても、子階層のものは残るため、対象も指定する)
            DontDestroyOnLoad(this.gameObject);
        } else if (g_instance != this) {
            // インスタンスが複数存在しないようにする
            Destroy(gameObject);
        }

    }

    /// <summary>
    /// This and the scene properties below read through Instance, so they throw if the singleton
    /// has not been set yet.
    /// </summary>
    public static CDatabase Database {
        get { return Instance.database; }
    }
    [TabGroup("Battle")]
    [SerializeField]
    CBattleScene battle = new CBattleScene();
    [TabGroup("BattleResult")]
    [SerializeField]
    CBattleResultScene battleresult = new CBattleResultScene();
    [TabGroup("Lobby")]
    [SerializeField]
    CLobbyScene lobby = new CLobbyScene();
    [TabGroup("Lottery")]
    [SerializeField]
    CLotteryScene lottery = new CLotteryScene();

    public static CBattleScene Battle {
        get { return Instance.battle; }
    }
    public static CBattleResultScene BattleResult {
        get { return Instance.battleresult; }
    }
    public static CLobbyScene Lobby {
        get { return Instance.lobby; }
    }
    public static CLotteryScene Lottery {
        get { return Instance.lottery; }
    }

    /// <summary>
    /// Start uses this only to check for Battle, and it defaults to Battle.
    /// </summary>
    public Page page = Page.Battle;

    /// <summary>
    /// With the default page, the battle system is created at startup, before any load call.
    /// </summary>
    void Start() {
        Application.targetFrameRate = 60;
        if (page == Page.Battle) {
            Battle.GenerateSystem();
        }
    }
    [System.Serializable]
    public class CBattleResultScene : IScene {
        /// <summary>
        /// Set by load and cleared only when innerLoad reaches its end.
        /// </summary>
        bool loading = false;
        [Serializable]
        public class Param {
            public string LevelId = string.Empty;
            public string UnitId = string.Empty;
            public List<string> TeamUnitId = new List<string>();
            public List<bool> Stars = new List<bool>();
            public CB_RewardBox RewardBox = new CB_RewardBox();
        }
        public Param param = new Param();
        public void load() {
            if (!loading) {
                loading = true;
                CGlobalManager.Instance.StartCoroutine(innerLoad());
            }
        }

        IEnumerator innerLoad() {
            yield return CGlobalManager.Instance.StartCoroutine(CGlobalManager.Instance.Loading.FadeIn());

            GlobalManager.Coroutine.KillAllCoroutine();

            // The synchronous switch to InterScene unloads the current scene first. The singleton
            // survives because it is marked DontDestroyOnLoad.
            SceneManager.LoadScene("InterScene");
            GC.Collect();
            // Yielding 0 resumes on the next frame, and the following yield waits for the end of
            // that frame.
            yield return 0;
            yield return new WaitForEndOfFrame();
            // Yielding the AsyncOperation resumes this coroutine only after the scene has finished
            // loading.
            yield return SceneManager.LoadSceneAsync("BattleResult");

            yield return 0;

            loading = false;



        }

    }
    [System.Serializable]
    public class CBattleScene : IScene {
        public CB_Manager BattleSystem = null;
        [Serializable]
        public class CBattleParam {
            public string levelId;
            public CB_TeamDataBehaviour[] teamData = {};
        }
        /// <summary>
        /// load writes levelId into this object, so it must already exist when load is called.
        /// </summary>
        public CBattleParam BattleParam;

        /// <summary>
        /// Resource id passed to CAssetLoader.GetAsset when the battle system is created.
        /// </summary>
        public string BattleSystemLoadId = "_BattleSystem";

        bool loading = false;
        public void load(string levelid) {
            if (!loading) {
                loading = true;
                this.BattleParam.levelId = levelid;
                CGlobalManager.Instance.StartCoroutine(innerLoad());
            }
        }

        IEnumerator innerLoad() {
            yield return CGlobalManager.Instance.StartCoroutine(CGlobalManager.Instance.Loading.FadeIn());

            GlobalManager.Coroutine.KillAllCoroutine();

            //戦闘用のシーン情報の取得
            CB_LevelData levelData = CDatabase.getLevelData(BattleParam.levelId);
            string sceneName = "Battle";
            // The level's m_sceneName is used only when the level data exists and the name is
            // non-empty. For example, a level whose m_sceneName is "Forest" loads "Forest", while
            // a missing level loads "Battle".
            if (levelData != null && !string.IsNullOrEmpty(levelData.m_sceneName)) {
                sceneName = levelData.m_sceneName;
            }

            SceneManager.LoadScene("InterScene");
            // Unlike the result and lottery loaders, this one also waits for unused assets to be
            // released before it collects garbage.
            yield return Resources.UnloadUnusedAssets();
            GC.Collect();
            yield return 0;
            yield return new WaitForEndOfFrame();
            yield return SceneManager.LoadSceneAsync(sceneName);

            // This runs after the battle scene is active, so the new battle system is created in
            // that scene.
            GenerateSystem();

            yield return 0;

            loading = false;
        }
        /// <summary>
        /// 戦闘システムの生成
        /// </summary>
        public void GenerateSystem() {
            // Unity's == treats a destroyed object as null. A battle system destroyed with a
            // previous scene is therefore created again here, while a live one is reused.
            if (BattleSystem == null) {
                // Reads the id from the singleton's battle loader.
                GameObject newobject = GameObject.Instantiate(CAssetLoader.GetAsset<GameObject>(CGlobalManager.Battle.BattleSystemLoadId));
                BattleSystem = newobject.GetComponent<CB_Manager>();
            }
        }
    }

    [System.Serializable]
    public class CLotteryScene : IScene {
        bool loading = false;
        [Serializable]
        public class Param {
            public enum ELotteryType {
                CHARACTER,
                WEAPON
            }
            public ELotteryType LotteryType;
            [Serializable]
            public class LotteryItem {
                public string ItemId;
                public bool NewItem;
            }
            public List<LotteryItem> Items = new List<LotteryItem>();
        }
        public Param param = new Param();
        public void load() {
            if (!loading) {
                loading = true;
                CGlobalManager.Instance.StartCoroutine(innerLoad());
            }
        }

        IEnumerator innerLoad() {
            yield return CGlobalManager.Instance.StartCoroutine(CGlobalManager.Instance.Loading.FadeIn());

            GlobalManager.Coroutine.KillAllCoroutine();

            SceneManager.LoadScene("InterScene");
            GC.Collect();
            yield return 0;
            yield return new WaitForEndOfFrame();
            // CHARACTER loads "LotteryCharacterPage" and WEAPON loads "LotteryWeaponPage".
            if(param.LotteryType == Param.ELotteryType.CHARACTER) {
                yield return SceneManager.LoadSceneAsync("LotteryCharacterPage");
            }
            else if (param.LotteryType == Param.ELotteryType.WEAPON) {
                yield return SceneManager.LoadSceneAsync("LotteryWeaponPage");
            }
            yield return 0;

            loading = false;
        }

    }

    [System.Serializable]
    public class CLobbyScene : IScene {
        bool loading = false;
        [Serializable]
        public class CLobbyUrlHistory {
            public List<CUI_URL.URL> Urls = new List<CUI_URL.URL>();
            /// <summary>
            /// With an empty history this returns a new URL that is not stored in Urls.
            /// </summary>
            public CUI_URL.URL LastUrl {
                get {
                    if(Urls.Count > 0) {
                        return Urls[Urls.Count - 1];
                    }else {
                        return new CUI_URL.URL();
                    }
                }
            }
            public void AddHistory(CUI_URL.URL url) {
                var last = LastUrl;
                // When the url matches the last entry's url, nothing is appended and only cson is
                // copied onto the value LastUrl returned. With an empty list, the comparison is
                // made against a newly created URL.
                if(url.url == last.url) {
                    last.cson = url.cson;
                }else {
                    Urls.Add(url);
                }
            }
            public void Clear() {
                Urls.Clear();
            }
            /// <summary>
            /// Does nothing when the history is empty.
            /// </summary>
            public void RemoveLast() {
                if (Urls.Count > 0) {
                    Urls.RemoveAt(Urls.Count - 1);
                }
            }
        }
        public CLobbyUrlHistory UrlHistory;

        public void load() {
            if (!loading) {
                loading = true;
                CGlobalManager.Instance.StartCoroutine(innerLoad());
            }
        }

        IEnumerator innerLoad() {
            yield return CGlobalManager.Instance.StartCoroutine(CGlobalManager.Instance.Loading.FadeIn());

            GlobalManager.Coroutine.KillAllCoroutine();

            SceneManager.LoadScene("InterScene");
            // Like the battle loader, this waits for unused assets to be released before it
            // collects garbage.
            yield return Resources.UnloadUnusedAssets();
            GC.Collect();

            var sceneName = "Lobby";
            yield return 0;
            yield return new WaitForEndOfFrame();
            yield return SceneManager.LoadSceneAsync(sceneName);

            yield return 0;

            loading = false;


        }
    }
    public enum Page {
        None,
        Battle,
        Menu,
        BattleResult
    }
    /// <summary>
    /// Each loader gets the singleton through this property, which caches CGlobalManager.Instance
    /// on first use.
    /// </summary>
    public abstract class IScene {
        private CGlobalManager _GlobalManager;
        protected CGlobalManager GlobalManager {
            get {
                if(_GlobalManager == null) {
                    _GlobalManager = CGlobalManager.Instance;
                }
                return _GlobalManager;
            }
        }
    }
}
