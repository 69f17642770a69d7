// Stand-in for UnityEngine.SceneManagement: scenes are the builders the host registered (EngineHost.RegisterScene).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// Scene carries only buildIndex here; Unity's Scene also has name, path and isLoaded.
    /// </summary>
    public struct Scene
    {
        internal Scene(int buildIndex) { this.buildIndex = buildIndex; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene(EngineHost.scene);
        internal static void Loaded(int index) => sceneLoaded?.Invoke(new Scene(index), LoadSceneMode.Single);
    }
}
