// Stand-in for UnityEngine.SceneManagement: loads scene files through the engine host at the end of the frame and raises sceneLoaded.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0
    }

    /// <summary>
    /// Holds only a name here, unlike Unity's Scene, which also reports build index, path and load
    /// state.
    /// </summary>
    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name
        {
            get { return m_Name; }
        }
    }

    public static class SceneManager
    {
        internal static string active_scene_name = "";

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseSceneLoaded(string name)
        {
            if (sceneLoaded == null)
            {
                return;
            }
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                Engine.Protect(() => handler(new Scene(name), LoadSceneMode.Single));
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active_scene_name);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.QueueSceneLoad(sceneName, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation();
            operation.SetDone(false);
            Engine.QueueSceneLoad(sceneName, operation);
            return operation;
        }
    }
}
