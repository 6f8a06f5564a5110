// Part of the engine stand-in: UnityEngine.SceneManagement, scenes being builders the host registered (EngineHost.RegisterScene).
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads are only handed to EngineHost.RequestScene. Unlike Unity's Scene, this Scene carries
    /// just a name and a build index.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    public class SceneManager
    {
        public static Scene GetActiveScene() { return EngineHost.ActiveScene; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineHost.RequestScene(sceneName, -1, mode == LoadSceneMode.Additive); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { EngineHost.RequestScene(null, sceneBuildIndex, mode == LoadSceneMode.Additive); }
    }
}
