// The host's part of the start, shared by the player and the tests: setup, frames, input and the screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Game
{
    // When set, Frames keeps to real time (60 frames a second), so real-time work such as the
    // web request can finish while frames run.
    public static bool Paced;

    // The folder holding Assets/Resources (the repository), found above the program's own folder.
    public static string RepoFolder
    {
        get
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources")))
                    return dir.FullName;
            }
            throw new DirectoryNotFoundException("Assets/Resources not found above " + AppContext.BaseDirectory);
        }
    }

    // The project's own layers from 8 on (its tag manager), as C4ProjectLayerStringUtil names them.
    static readonly string[] ProjectLayers = {
        "NeedScreenRenderTexture", "ContributeToBloomBufferOnly",
        "ContributeToPlanarReflectionBufferAlso_StandardReplacement", "ContributeToPlanarReflectionBufferOnly",
        "ContributeToPlanarReflectionBufferAlso_DirectReRender", "3DUI", "Loading", "BattleVictory" };

    // Resets the engine, keeps persistentDataPath (saves, PlayerPrefs) in dataFolder/persistent,
    // imports the data and registers the scenes. Then SceneManager.LoadScene("Title") and a frame
    // start the game.
    public static void Setup(string dataFolder)
    {
        EngineHost.Reset(Path.Combine(Path.GetFullPath(dataFolder), "persistent"));
        EngineHost.ResourcesFolder = Path.Combine(RepoFolder, "Assets", "Resources");
        for (int i = 0; i < ProjectLayers.Length; i++)
            EngineHost.LayerName(8 + i, ProjectLayers[i]);
        Data.Import();
        Scenes.Register();
    }

    public static void Frames(int n)
    {
        var clock = Stopwatch.StartNew();
        for (int i = 1; i <= n; i++)
        {
            EngineHost.Step();
            if (Paced)
            {
                int wait = (int)(i * 1000 / 60 - clock.ElapsedMilliseconds);
                if (wait > 0)
                    Thread.Sleep(wait);
            }
        }
    }

    // A click where the pointer is: button 0 down in one frame, up in the next.
    public static void Click()
    {
        EngineHost.MouseButton(0, true);
        Frames(1);
        EngineHost.MouseButton(0, false);
        Frames(1);
    }

    // A click at a screen point (pixels from the bottom left), as on a button the game draws
    // itself (OnGUI): the mouse there, button 0 down and up over two frames.
    public static void ClickAt(float x, float y)
    {
        EngineHost.MousePosition = new Vector3(x, y, 0);
        Click();
    }

    // A click on the active object at path ("Root/Child/...", as Screen prints it; "%20" for a
    // space): the pointer over it, button 0 down and up over two frames (the engine sends the
    // collider there its OnMouse* messages), and the UI Button or Toggle the tap reaches (Pressed):
    // its pointer down and up, then its click. False when there is no such object.
    public static bool Click(string path)
    {
        GameObject go = Find(path);
        if (go == null)
            return false;
        Click(go);
        return true;
    }

    public static void Click(GameObject go)
    {
        EngineHost.OnNextFrameInput(() =>
        {
            Selectable pressed = Pressed(go);
            if (pressed != null)
                foreach (var handler in pressed.GetComponents<IPointerDownHandler>())
                    handler.OnPointerDown(new PointerEventData());
        });
        Press(go);
        EngineHost.MouseButton(0, false);
        EngineHost.OnNextFrameInput(() =>
        {
            Selectable pressed = Pressed(go);
            if (pressed != null)
                foreach (var handler in pressed.GetComponents<IPointerUpHandler>())
                    handler.OnPointerUp(new PointerEventData());
            var button = pressed as Button;
            var toggle = pressed as Toggle;
            if (button != null && button.isActiveAndEnabled && button.interactable)
                button.onClick.Invoke();
            else if (toggle != null && toggle.isActiveAndEnabled && toggle.interactable)
                toggle.isOn = !toggle.isOn;
        });
        Frames(1);
    }

    // The UI Button or Toggle a tap on go reaches: the topmost (the last drawn) active one among
    // go and its children at go's spot, such as an overlay drawn over it, else the first on go or
    // above it.
    static Selectable Pressed(GameObject go)
    {
        Selectable pressed = null;
        foreach (var control in go.GetComponentsInChildren<Selectable>())
        {
            if ((control is Button || control is Toggle) && ScreenPoint(control.gameObject) == ScreenPoint(go))
                pressed = control;
        }
        for (Transform t = go.transform; pressed == null && t != null; t = t.parent)
            pressed = (Selectable)t.GetComponent<Button>() ?? t.GetComponent<Toggle>();
        return pressed;
    }

    // A press held on the active object at path (as Click takes it): the pointer over it, button 0
    // down, a frame; Release lets it go. False when there is no such object.
    public static bool Press(string path)
    {
        GameObject go = Find(path);
        if (go == null)
            return false;
        Press(go);
        return true;
    }

    static void Press(GameObject go)
    {
        EngineHost.MousePosition = ScreenPoint(go);
        EngineHost.MouseButton(0, true);
        Frames(1);
    }

    public static void Release()
    {
        EngineHost.MouseButton(0, false);
        Frames(1);
    }

    // A drag from one active object to another (paths as Click takes them): the pointer over the
    // first for a frame, button 0 down there, the pointer travelling to the second over half a
    // second, button up there. False when either is missing.
    public static bool Drag(string from, string to)
    {
        GameObject a = Find(from), b = Find(to);
        if (a == null || b == null)
            return false;
        Drag(a, b);
        return true;
    }

    public static void Drag(GameObject from, GameObject to)
    {
        const int steps = 30;
        Vector3 start = ScreenPoint(from);
        EngineHost.MousePosition = start;
        Frames(1);
        EngineHost.MouseButton(0, true);
        Frames(1);
        for (int i = 1; i <= steps; i++)
        {
            EngineHost.MousePosition = Vector3.Lerp(start, ScreenPoint(to), (float)i / steps);
            Frames(1);
        }
        EngineHost.MouseButton(0, false);
        Frames(1);
    }

    // Sets the Slider's value, the Dropdown's index or the InputField's text (then ends its
    // edit) of the active object at path, in a frame, as a user's input does, firing their
    // events. False when there is no such control that takes input, or the value doesn't fit it.
    public static bool Set(string path, string value)
    {
        GameObject go = Find(path);
        var control = go != null ? go.GetComponent<Selectable>() : null;
        float number;
        int index;
        if (control == null || !control.isActiveAndEnabled || !control.interactable)
            return false;
        if (control is Slider && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            EngineHost.OnNextFrameInput(() => ((Slider)control).value = number);
        else if (control is Dropdown && int.TryParse(value, out index))
            EngineHost.OnNextFrameInput(() => ((Dropdown)control).value = index);
        else if (control is InputField)
            EngineHost.OnNextFrameInput(() =>
            {
                var input = (InputField)control;
                input.text = value;
                input.onEndEdit.Invoke(input.text);
            });
        else
            return false;
        Frames(1);
        return true;
    }

    // Where the pointer is over an object: its position on the screen of the camera that draws
    // its layer there, the highest depth first.
    static Vector3 ScreenPoint(GameObject go)
    {
        foreach (Camera camera in Camera.allCameras.OrderByDescending(c => c.depth))
        {
            if ((camera.cullingMask & (1 << go.layer)) != 0)
            {
                Vector3 point = camera.WorldToScreenPoint(go.transform.position);
                return new Vector3(point.x, point.y, 0f);
            }
        }
        return new Vector3(go.transform.position.x, go.transform.position.y, 0f);
    }

    public static void Key(KeyCode key)
    {
        EngineHost.Key(key, true);
        Frames(1);
        EngineHost.Key(key, false);
        Frames(1);
    }

    // The active hierarchy: each active object's path, then its texts.
    public static string Screen()
    {
        var screen = new StringBuilder();
        screen.AppendLine("-- screen, frame " + Time.frameCount + " --");
        Print(Roots(), "", screen);
        return screen.ToString();
    }

    // Active objects print as their path; the second and later active siblings of one name get
    // "#1", "#2"... (list items cloned from one prefab), which Click takes too.
    static void Print(List<Transform> level, string parent, StringBuilder screen)
    {
        var seen = new Dictionary<string, int>();
        foreach (Transform t in level)
        {
            if (!t.gameObject.activeSelf)
                continue;
            int n;
            seen.TryGetValue(t.name, out n);
            seen[t.name] = n + 1;
            string path = parent + t.name + (n > 0 ? "#" + n : "");
            screen.Append(path);
            foreach (var text in t.GetComponents<Text>())
                screen.Append(" \"" + text.text + "\"");
            foreach (var text in t.GetComponents<TMP_Text>())
                screen.Append(" \"" + text.text + "\"");
            foreach (var text in t.GetComponents<TextMesh>())
                screen.Append(" \"" + text.text + "\"");
            screen.AppendLine();
            Print(Children(t), path + "/", screen);
        }
    }

    // The active object at a path as Screen prints it ("%20" for a space).
    static GameObject Find(string path)
    {
        Transform found = null;
        List<Transform> level = Roots();
        foreach (string part in path.Replace("%20", " ").Split('/'))
        {
            int hash = part.LastIndexOf('#');
            string name = hash < 0 ? part : part.Substring(0, hash);
            int index = hash < 0 ? 0 : int.Parse(part.Substring(hash + 1));
            found = level.Find(t => t.gameObject.activeSelf && t.name == name && index-- == 0);
            if (found == null)
                return null;
            level = Children(found);
        }
        return found.gameObject;
    }

    static List<Transform> Roots()
    {
        return EngineHost.SceneRoots().ConvertAll(go => go.transform);
    }

    static List<Transform> Children(Transform t)
    {
        var children = new List<Transform>();
        foreach (Transform child in t)
            children.Add(child);
        return children;
    }
}
