// Stands in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) over the
// scenes the host registers; a load takes place when the next frame begins.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    /// <summary>
    /// Unlike Unity's Scene, which also offers buildIndex, path and isLoaded, this stub gives only
    /// the name.
    /// </summary>
    public struct Scene
    {
        internal SceneData m_Data;

        public string name
        {
            get { return m_Data == null ? null : m_Data.name; }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { m_Data = PlayerLoop.activeScene };
        }

        public static void LoadScene(string sceneName)
        {
            PlayerLoop.QueueLoad(sceneName, -1, false);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            PlayerLoop.QueueLoad(null, sceneBuildIndex, false);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return PlayerLoop.QueueLoad(sceneName, -1, false);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return PlayerLoop.QueueLoad(sceneName, -1, mode == LoadSceneMode.Additive);
        }
    }
}
