// Stand-in for the Unity engine's UnityEngine.SceneManagement: scenes are the host's registered
// builders (StandIn.RegisterScene); LoadScene takes effect at the end of the frame, as in the engine.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string mName;

        public string name { get { return mName ?? ""; } }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            Scene s = new Scene();
            s.mName = World.ActiveScene;
            return s;
        }

        // An unknown name throws at once; a known one loads at the end of the frame (at once outside a frame).
        public static void LoadScene(string sceneName) { World.LoadScene(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { World.LoadScene(sceneName); }

        internal static void Loaded()
        {
            if (sceneLoaded != null)
                sceneLoaded(GetActiveScene(), LoadSceneMode.Single);
        }
    }
}
