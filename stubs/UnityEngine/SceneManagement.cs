// Stand-in for the Unity engine: scene loading. There are no scene files: LoadScene takes effect at the end
// of the frame, destroys the objects not kept with DontDestroyOnLoad and raises sceneLoaded, and the host
// (the start program or a test) builds the objects that scene holds. A scene nobody builds is empty.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        public string path { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene m_Active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            EngineDriver.m_PendingScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return m_Active;
        }

        internal static void Loaded(string path)
        {
            m_Active = new Scene { path = path };
            if (sceneLoaded != null) sceneLoaded(m_Active, LoadSceneMode.Single);
        }

        internal static void ClearHandlers()
        {
            sceneLoaded = null;
            m_Active = new Scene();
        }
    }
}
