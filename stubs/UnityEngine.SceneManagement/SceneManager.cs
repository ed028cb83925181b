// Stand-in for UnityEngine.SceneManagement: scenes are built by code that the host registers per scene
// path; loads happen on the next frame (async ones over a few frames), as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal class SceneData
    {
        static int s_NextHandle;
        public readonly int handle = ++s_NextHandle;
        public string name, path;
        public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data?.name; } }
        public string path { get { return m_Data?.path; } }
        public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }
        public int handle { get { return m_Data?.handle ?? 0; } }
        public GameObject[] GetRootGameObjects() { return m_Data == null ? new GameObject[0] : m_Data.roots.Where(g => g).ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal static readonly List<SceneData> s_Scenes = new List<SceneData>();
        internal static SceneData s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
        internal static readonly List<string> s_Paths = new List<string>();
        static readonly Dictionary<string, Action<Scene>> s_Builders = new Dictionary<string, Action<Scene>>();
        static readonly List<(string path, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static SceneData s_Active, s_Building;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() { Reset(); }

        // Host: the code that creates a scene's objects, by the scene's path ("Assets/Scenes/Map.unity").
        public static void Register(string path, Action<Scene> build)
        {
            s_Builders[path] = build;
            if (!s_Paths.Contains(path)) s_Paths.Add(path);
        }

        internal static SceneData CreationScene { get { return s_Building ?? s_Active; } }

        public static int sceneCount { get { return s_Scenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(s_Active); }
        public static Scene GetSceneAt(int index) { return new Scene(s_Scenes[index]); }
        public static Scene GetSceneByPath(string path) { return new Scene(s_Scenes.FirstOrDefault(s => s.path == path)); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Resolve(sceneName) == null) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return; }
            s_Pending.Add((sceneName, mode, null));
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (Resolve(sceneName) == null) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return null; }
            var op = new AsyncOperation();
            s_Pending.Add((sceneName, mode, op));
            return op;
        }

        static string Resolve(string name)
        {
            if (s_Builders.ContainsKey(name)) return name;
            return s_Paths.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p) == name);
        }

        // Called by the player loop at the start of each frame.
        internal static void ProcessLoads()
        {
            foreach (var p in s_Pending.ToList())
            {
                if (p.op != null)
                {
                    // Progress here is a fixed 0.3 per frame, capped at 0.9, not the real loading
                    // as in Unity; from 0 it goes 0.3, 0.6, 0.9, so the load can run on the third
                    // frame at the earliest, and only once allowSceneActivation is true.
                    p.op.progress = Mathf.Min(0.9f, p.op.progress + 0.3f);
                    if (p.op.progress < 0.9f || !p.op.allowSceneActivation) continue;
                }
                s_Pending.Remove(p);
                Load(Resolve(p.path), p.mode);
                p.op?.Finish();
                if (p.op != null) break;
            }
        }

        static void Load(string path, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Scenes.ToList()) Unload(s);
            var data = new SceneData { path = path, name = Path.GetFileNameWithoutExtension(path) };
            s_Scenes.Add(data);
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = data;
            s_Building = data;
            PlayerLoop.BeginDefer();
            try { s_Builders[path](new Scene(data)); }
            finally { s_Building = null; PlayerLoop.EndDefer(); }
            data.isLoaded = true;
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        /// <summary>
        /// No sceneUnloaded event is raised here, unlike Unity, which raises one for each scene it
        /// unloads.
        /// </summary>
        static void Unload(SceneData s)
        {
            foreach (var root in s.roots.ToList()) if (root) root.DestroyNow();
            s.isLoaded = false;
            s_Scenes.Remove(s);
        }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
            // A Unity player starts with the first scene of the build settings loaded, but this
            // stub starts with an unnamed scene whose name and path are empty, and it stays active
            // until the host loads a registered scene.
            s_Active = new SceneData { name = "", path = "", isLoaded = true };
            s_Scenes.Add(s_Active);
            s_Building = null;
        }
    }
}
