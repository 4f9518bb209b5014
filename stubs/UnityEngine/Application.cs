// Stands in for Unity's UnityEngine.Application and SystemLanguage.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = string.Empty;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Always true here; Unity gives false in Edit mode.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
    }
}
