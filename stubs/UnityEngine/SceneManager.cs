// Stand-in for UnityEngine.SceneManagement: scenes are builders the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// This stub's Scene holds only a name, while Unity's Scene also reports members such as
    /// buildIndex, path and isLoaded.
    /// </summary>
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static string pending;
        static AsyncOperation pendingOperation;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }
        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { pending = sceneName; pendingOperation = null; }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            pending = sceneName;
            return pendingOperation = new AsyncOperation();
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            var name = pending; var operation = pendingOperation;
            pending = null; pendingOperation = null;
            Action builder;
            if (!builders.TryGetValue(name, out builder)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered"); return; }
            Engine.UnloadScene();
            Time.LevelLoaded();
            active = new Scene { name = name };
            Engine.Build(builder);
            if (operation != null) operation.isDone = true;
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
                try { handler(active, LoadSceneMode.Single); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset() { sceneLoaded = null; pending = null; pendingOperation = null; active = default(Scene); }
    }
}
