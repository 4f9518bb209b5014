using System.IO;
using UnityEngine.SceneManagement;

// Starts the game as the player builds it, at the scene a test plays (as the editor plays a
// scene), in one data folder that is emptied first: src keeps the first persistentDataPath in
// its statics, as one Unity session would.
static class TestGame
{
    // Where a battle's UI sits: in the battle system the global manager instantiates.
    public const string BattleUI = "_BattleSystem(Clone)/BattleUI/";
    public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "assembly-csharp-tests-" + System.Environment.ProcessId);

    public static void Play(string scene)
    {
        if (Directory.Exists(DataFolder))
            Directory.Delete(DataFolder, true);
        Game.Setup(DataFolder);
        SceneManager.LoadScene(scene);
        Game.Frames(1);
    }
}
