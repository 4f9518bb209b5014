// The host's part of the start, shared by the player and the tests: setup, frames, input and the screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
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

    // A click on empty space: button 0 down in one frame, up in the next.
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

    // A click on the active object at path ("Root/Child/...", as Screen prints it): the mouse over it, button 0 down
    // and up over two frames, OnMouseDown/Up/UpAsButton when it has a collider, and the UI Button
    // or Toggle on it or above it. False when there is no such object.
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
        Camera camera = Camera.main;
        EngineHost.MousePosition = camera != null ? camera.WorldToScreenPoint(go.transform.position) : go.transform.position;
        bool collider = go.GetComponent<Collider>() != null || go.GetComponent<Collider2D>() != null;
        EngineHost.MouseButton(0, true);
        if (collider)
            EngineHost.OnNextFrameInput(() => EngineHost.SendMessage(go, "OnMouseDown"));
        Frames(1);
        EngineHost.MouseButton(0, false);
        EngineHost.OnNextFrameInput(() =>
        {
            if (collider)
            {
                EngineHost.SendMessage(go, "OnMouseUp");
                EngineHost.SendMessage(go, "OnMouseUpAsButton");
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var button = t.GetComponent<Button>();
                var toggle = t.GetComponent<Toggle>();
                if (button == null && toggle == null)
                    continue;
                if (button != null && button.isActiveAndEnabled && button.interactable)
                    button.onClick.Invoke();
                else if (toggle != null && toggle.isActiveAndEnabled && toggle.interactable)
                    toggle.isOn = !toggle.isOn;
                break;
            }
        });
        Frames(1);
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

    // The active object at a path as Screen prints it.
    static GameObject Find(string path)
    {
        Transform found = null;
        List<Transform> level = Roots();
        foreach (string part in path.Split('/'))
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
