// Stand-in for Unity's scene loading; not Unity itself.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly System.Collections.Generic.Queue<int> pending = new System.Collections.Generic.Queue<int>();
        static Scene active;
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>Loads at the end of the frame: every object not kept is destroyed, then sceneLoaded builds the new scene.</summary>
        public static void LoadScene(int sceneBuildIndex) => pending.Enqueue(sceneBuildIndex);

        internal static void Load(int index)
        {
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.transform.parent == null && !go.kept && !go.destroyed) go.Destroy();
            Lifecycle.Forget();
            active = new Scene { buildIndex = index };
            Time.timeSinceLevelLoad = 0;
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            pending.Clear();
            active = default;
            sceneLoaded = null;
        }
    }
}
