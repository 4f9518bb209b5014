// The player: starts the game at the title and runs the commands typed on stdin (README, "Start").
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game at the title screen with frames paced to real time, then runs one command per
/// stdin line until end of input or "quit". Each command goes to Game's input, frame or screen
/// helpers, and an argument that doesn't parse, or names no active object, prints Help or a "no
/// active object" line instead.
/// </summary>
public static class Program
{
    const string Help = "commands: click [<hierarchy path> | <x> <y>], press <path>, release, drag <path> <path>, set <path> <value>, key <KeyCode>, frames <N>, screen, quit"
        + " (\"%20\" for a space in a path)";

    public static int Main(string[] args)
    {
        // With no argument, saves and prefs end up in the repository's ".data" folder, because
        // Setup keeps them in its "persistent" subfolder.
        string dataFolder = args.Length > 0 ? args[0] : Path.Combine(Game.RepoFolder, ".data");
        Game.Paced = true;
        // Setup has to come before LoadScene, since it imports the data and registers the scenes
        // that "Title" is looked up among.
        Game.Setup(dataFolder);
        SceneManager.LoadScene("Title");
        Game.Frames(1);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // The line splits at its first space at most, so a path or value keeps its later
            // spaces: "set A/B x y" gives "set" and "A/B x y".
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            // Commands read from a file or pipe are echoed, so the output reads as a transcript.
            if (Console.IsInputRedirected)
                Console.WriteLine("> " + line.Trim());
            string arg = words.Length > 1 ? words[1].Trim() : null;
            KeyCode key;
            int n;
            string[] two;
            float x, y;
            // Every space splits here, so "click 100 200" gives two numbers for ClickAt, while a
            // path with no space gives one part and is looked up with Game.Click.
            string[] point = (arg ?? "").Split(' ');
            switch (words[0])
            {
                case "click":
                    if (arg == null)
                        Game.Click();
                    else if (point.Length == 2 && float.TryParse(point[0], out x) && float.TryParse(point[1], out y))
                        Game.ClickAt(x, y);
                    else if (!Game.Click(arg))
                        Console.WriteLine("no active object " + arg);
                    break;
                case "press":
                    if (arg == null)
                        Console.WriteLine(Help);
                    else if (!Game.Press(arg))
                        Console.WriteLine("no active object " + arg);
                    break;
                case "release":
                    Game.Release();
                    break;
                case "drag":
                    if ((two = Two(arg)) == null)
                        Console.WriteLine(Help);
                    else if (!Game.Drag(two[0], two[1]))
                        Console.WriteLine("no active object " + two[0] + " or " + two[1]);
                    break;
                case "set":
                    if ((two = Two(arg)) == null)
                        Console.WriteLine(Help);
                    else if (!Game.Set(two[0], two[1]))
                        Console.WriteLine("no active control at " + two[0] + " for " + two[1]);
                    break;
                case "key":
                    // Enum.TryParse takes a KeyCode name or number and is false for a missing
                    // argument, so a bare "key" prints "no key".
                    if (Enum.TryParse(arg, out key))
                        Game.Key(key);
                    else
                        Console.WriteLine("no key " + arg);
                    break;
                case "frames":
                    if (int.TryParse(arg, out n))
                        Game.Frames(n);
                    else
                        Console.WriteLine(Help);
                    break;
                case "screen":
                    Console.Write(Game.Screen());
                    break;
                case "quit":
                    return 0;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }
        // End of input ends the player just as "quit" does.
        return 0;
    }

    // A path and the rest of the line, or null.
    static string[] Two(string arg)
    {
        // The first word is the path and the rest of the line is the second part, which may hold
        // spaces; a single word gives null.
        string[] two = arg == null ? null : arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        return two != null && two.Length == 2 ? two : null;
    }
}
