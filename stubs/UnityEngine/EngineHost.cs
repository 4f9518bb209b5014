// The host's side of the engine stand-in (not a Unity type): the player program and tests set up
// scenes, assets, input and time through it, and run frames.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Seconds each frame advances Time by (before timeScale).
        public static float FrameDelta = 1f / 60f;

        // Files under it load through Resources as TextAssets (Assets/Resources/).
        public static string ResourcesFolder;

        // Where Debug writes.
        public static TextWriter Log = Console.Error;

        // Exceptions thrown by messages and coroutines (Unity logs them and goes on).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // The clips audio sources have played (Play and PlayOneShot), in order: what a listener heard.
        public static readonly List<AudioClip> Played = new List<AudioClip>();

        // Drops every scene, object, registered scene and asset, coroutine, time and input.
        public static void Reset(string persistentDataPath)
        {
            PlayerLoop.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Exceptions.Clear();
            Played.Clear();
            Application.persistentDataPath = persistentDataPath;
            Application.systemLanguage = SystemLanguage.English;
            Application.targetFrameRate = -1;
            Directory.CreateDirectory(persistentDataPath);
        }

        // SceneManager.LoadScene(name), or its index in registration order, runs build, which
        // creates the scene's objects; they get Awake/OnEnable when build returns.
        public static void RegisterScene(string name, Action build)
        {
            PlayerLoop.s_SceneBuilds.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static void RegisterAsset(string id, Object asset)
        {
            Resources.s_Assets[id] = asset;
        }

        // A GameObject outside every scene (an asset): it and what is parented under it get no
        // messages and are not found by Find; Instantiate copies it into the active scene.
        // Parent children under it before adding their components.
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.m_Scene = null;
            return go;
        }

        // A call set on an event in the inspector (a scene's or prefab's button, toggle, slider...):
        // target's public method by name, given the arguments here, or else the event's own when it
        // takes them, or none. Instantiate copies it, pointed at the copy of target.
        public static void PersistentCall(Events.UnityEventBase e, Object target, string method, params object[] arguments)
        {
            e.m_PersistentCalls.Add(new Events.PersistentCall { m_Target = target, m_MethodName = method, m_Arguments = arguments.Length > 0 ? arguments : null });
        }

        public static TextAsset NewTextAsset(string name, byte[] bytes)
        {
            return new TextAsset(name, bytes);
        }

        // The root objects of the loaded scenes (DontDestroyOnLoad ones included), in creation order.
        public static List<GameObject> SceneRoots()
        {
            var roots = new List<GameObject>();
            foreach (var go in PlayerLoop.SceneObjects())
            {
                if (go.transform.parent == null)
                    roots.Add(go);
            }
            return roots;
        }

        // Runs input (an OnMouse* message, a UI click) in the next frame, before Update, where
        // Unity sends them: the frame whose Input state the host has just set.
        public static void OnNextFrameInput(Action input)
        {
            PlayerLoop.s_InputEvents.Add(input);
        }

        // Calls a message (such as OnMouseDown) on every MonoBehaviour of an active object; false
        // when none has it.
        public static bool SendMessage(GameObject go, string methodName)
        {
            bool received = false;
            if (!PlayerLoop.IsLive(go))
                return false;
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                if (PlayerLoop.FindMethod(c.GetType(), methodName) != null)
                {
                    received = true;
                    PlayerLoop.Send(c, methodName);
                }
            }
            return received;
        }

        // Runs frames: scene loads, Start, Update, coroutines, LateUpdate, end of frame, destroys.
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                PlayerLoop.Frame(FrameDelta);
        }

        // Input for the next frame: what is pressed or released now counts as down/up in it.
        public static Vector3 MousePosition
        {
            set { Input.mousePosition = value; }
        }

        public static void MouseButton(int button, bool down)
        {
            Input.PressMouse(button, down);
        }

        public static void Key(KeyCode key, bool down)
        {
            Input.Press((int)key, down);
        }

        public static void Touches(params Vector2[] positions)
        {
            var touches = new Touch[positions.Length];
            for (int i = 0; i < positions.Length; i++)
                touches[i].position = positions[i];
            Input.touches = touches;
        }

        public static Vector3 Acceleration
        {
            set { Input.acceleration = value; }
        }

        // The project's layer names (its tag manager settings): what LayerMask.NameToLayer finds.
        public static void LayerName(int index, string name)
        {
            LayerMask.layerNames[index] = name;
        }

        public static void RandomSeed(int seed)
        {
            Random.s_Random = new System.Random(seed);
        }

        public static SystemLanguage SystemLanguage
        {
            set { Application.systemLanguage = value; }
        }

        // The device SystemInfo reports (Reset brings back the desktop one).
        public static void Device(Rendering.GraphicsDeviceType type, string gpuName, int shaderLevel, int systemMemoryMB, int graphicsMemoryMB)
        {
            SystemInfo.graphicsDeviceType = type;
            SystemInfo.graphicsDeviceName = gpuName;
            SystemInfo.graphicsShaderLevel = shaderLevel;
            SystemInfo.systemMemorySize = systemMemoryMB;
            SystemInfo.graphicsMemorySize = graphicsMemoryMB;
        }

        // Temporary render textures taken (RenderTexture.GetTemporary) and not released yet.
        public static IList<RenderTexture> TemporaryRenderTextures
        {
            get { return RenderTexture.s_Temporary.AsReadOnly(); }
        }
    }
}
