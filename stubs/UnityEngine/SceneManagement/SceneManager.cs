// Stand-in for UnityEngine.SceneManagement (the Unity engine is not available here): a scene is the code that the host
// registered under its name (RegisterScene). Loading runs at the end of the frame, as in Unity: a single load first
// destroys every root object not kept with DontDestroyOnLoad, an additive one keeps them; then the scene's builder runs.
// An async load reports progress up to 0.9 over a few frames and waits there while allowSceneActivation is false.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        private const float ProgressStep = 0.3f;

        private static readonly List<string> order = new List<string>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<Pending> pending = new List<Pending>();

        private sealed class Pending
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        static SceneManager()
        {
            EngineLoop.FrameEnded += Advance;
            EngineLoop.ResetHooks += () => pending.Clear();
        }

        /// <summary>Not a Unity member: the host's part, registering the code that builds a scene's contents (build index = order).</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!builders.ContainsKey(name))
            {
                order.Add(name);
            }
            builders[name] = build;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= order.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            LoadScene(order[sceneBuildIndex], LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Check(sceneName))
            {
                pending.Add(new Pending { Name = sceneName, Mode = mode });
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Check(sceneName))
            {
                return null;
            }
            var operation = new AsyncOperation();
            pending.Add(new Pending { Name = sceneName, Mode = mode, Operation = operation });
            return operation;
        }

        private static bool Check(string sceneName)
        {
            if (sceneName != null && builders.ContainsKey(sceneName))
            {
                return true;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        private static void Advance()
        {
            foreach (var load in pending.ToList())
            {
                var operation = load.Operation;
                if (operation != null && (operation.progress < 0.9f || !operation.allowSceneActivation))
                {
                    operation.progress = Math.Min(0.9f, operation.progress + ProgressStep);
                    continue;
                }
                pending.Remove(load);
                if (load.Mode == LoadSceneMode.Single)
                {
                    foreach (var go in EngineLoop.gameObjects.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToList())
                    {
                        go.DestroyNow();
                    }
                }
                builders[load.Name]?.Invoke();
                operation?.Complete();
            }
        }
    }
}
