// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are host-registered build actions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_handle;
        public bool IsValid() => m_handle != 0;
        public static bool operator ==(Scene a, Scene b) => a.m_handle == b.m_handle;
        public static bool operator !=(Scene a, Scene b) => a.m_handle != b.m_handle;
        public bool Equals(Scene o) => m_handle == o.m_handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_handle;
    }

    /// <summary>
    /// Scene files can't be loaded here, so the host registers a build action per scene name
    /// (RegisterScene). LoadScene runs it at the start of the next frame; Single mode first destroys
    /// every object not marked DontDestroyOnLoad. LoadSceneAsync finishes over a few frames.
    /// </summary>
    public static class SceneManager
    {
        static readonly List<(string name, Action build)> s_registry = new List<(string, Action)>();
        static Scene s_active;
        static int s_nextHandle = 1;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static void RegisterScene(string name, Action build)
        {
            s_registry.RemoveAll(r => r.name == name);
            s_registry.Add((name, build));
        }
        public static bool IsRegistered(string name) => s_registry.Any(r => r.name == name);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // An unregistered name throws ArgumentException here, when LoadScene is called. Unity
            // instead logs an error for a scene that is not in the build settings and loads
            // nothing.
            Check(sceneName);
            Action pending = null;
            pending = () => { FrameLoop.RemoveFrameStartAction(pending); DoLoad(sceneName, mode); };
            FrameLoop.AddFrameStartAction(pending);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Check(sceneName);
            var op = new AsyncOperation();
            Action step = null;
            step = () =>
            {
                // Progress climbs by a fixed 0.3 at each frame start (0 to 0.3, 0.6, then capped
                // at 0.9), so the load can complete on the fourth frame start at the earliest. In
                // Unity, progress follows the real loading work.
                if (op.m_progress < 0.9f) { op.m_progress = Math.Min(0.9f, op.m_progress + 0.3f); return; }
                if (!op.allowSceneActivation) return;
                FrameLoop.RemoveFrameStartAction(step);
                DoLoad(sceneName, mode);
                op.Finish();
            };
            FrameLoop.AddFrameStartAction(step);
            return op;
        }

        static void Check(string name)
        {
            if (!IsRegistered(name))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been registered (SceneManager.RegisterScene).");
        }

        static void DoLoad(string name, LoadSceneMode mode)
        {
            var old = s_active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in FrameLoop.SceneObjects.ToArray())
                    if (go && go.transform.parent == null && !go.m_dontDestroyOnLoad) go.DestroyNow();
                if (old.IsValid()) sceneUnloaded?.Invoke(old);
            }
            var scene = new Scene { m_handle = s_nextHandle++ };
            if (mode == LoadSceneMode.Single || !s_active.IsValid()) s_active = scene;
            s_registry.First(r => r.name == name).build?.Invoke();
            sceneLoaded?.Invoke(scene, mode);
            if (old != s_active) activeSceneChanged?.Invoke(old, s_active);
        }

        internal static void ResetState() { s_active = default; }
    }
}
