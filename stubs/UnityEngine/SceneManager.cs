// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built from actions the start registers; loads happen at the frame's end as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        internal SceneManager.SceneData Data { get { return SceneManager.GetData(m_Handle); } }

        public string name { get { SceneManager.SceneData d = Data; return d == null ? null : d.name; } }
        public int buildIndex { get { SceneManager.SceneData d = Data; return d == null ? -1 : d.buildIndex; } }
        public bool IsValid() { return Data != null; }

        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
        public override int GetHashCode() { return m_Handle; }
    }

    public class SceneManager
    {
        internal sealed class SceneData
        {
            public int handle;
            public string name;
            public int buildIndex;
            public bool loaded;
        }

        sealed class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public int framesLeft;
        }

        internal const int DontDestroyOnLoadHandle = 1;
        static readonly List<string> s_Registered = new List<string>();
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        static int s_NextHandle = 2;
        static int s_Active;
        static bool s_Loading;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager() { ResetScenes(); }

        internal static int ActiveHandle { get { return s_Active; } }

        internal static SceneData GetData(int handle)
        {
            SceneData d;
            return s_Scenes.TryGetValue(handle, out d) ? d : null;
        }

        internal static Scene GetSceneByHandle(int handle) { return new Scene(handle); }

        internal static void ResetScenes()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            s_Loading = false;
            s_Scenes.Clear();
            s_Pending.Clear();
            s_Scenes[DontDestroyOnLoadHandle] = new SceneData { handle = DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            SceneData first = new SceneData { handle = s_NextHandle++, name = "", buildIndex = -1, loaded = true };
            s_Scenes[first.handle] = first;
            s_Active = first.handle;
        }

        /// Stand-in extra: registers what the named scene holds; the order of registration gives the build index.
        public static void RegisterScene(string name, Action build)
        {
            if (!s_Builders.ContainsKey(name)) s_Registered.Add(name);
            s_Builders[name] = build;
        }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Outside a frame and outside another load, the scene is built before this call
            // returns. Unity defers every LoadScene until the end of the frame.
            if (!EngineLoop.InFrame && !s_Loading)
            {
                LoadNow(sceneName, mode);
                return;
            }
            s_Pending.Add(new PendingLoad { name = sceneName, mode = mode, framesLeft = 0 });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(new PendingLoad { name = sceneName, mode = mode, op = op, framesLeft = EngineLoop.InFrame ? 1 : 0 });
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A null object, an invalid scene or a child object is ignored here without a message,
            // where Unity reports an error for each.
            if (go == null || !scene.IsValid() || go.transform.parent != null) return;
            EngineCore.MoveToScene(go, scene.m_Handle);
        }

        static void Unload(int handle)
        {
            SceneData d = GetData(handle);
            if (d == null || handle == DontDestroyOnLoadHandle) return;
            EngineCore.DestroyAll(go => go.m_SceneHandle == handle);
            d.loaded = false;
            s_Scenes.Remove(handle);
            if (s_Active == handle)
            {
                foreach (SceneData other in s_Scenes.Values)
                    if (other.handle != DontDestroyOnLoadHandle && other.loaded) { s_Active = other.handle; break; }
            }
            UnityAction<Scene> h = sceneUnloaded;
            if (h != null) { try { h(new Scene(handle)); } catch (Exception e) { Debug.LogException(e); } }
        }

        // Called by EngineLoop at the end of each frame.
        internal static void ProcessPending()
        {
            if (s_Pending.Count == 0) return;
            foreach (PendingLoad p in s_Pending.ToArray())
            {
                if (p.op != null && p.framesLeft > 0)
                {
                    p.framesLeft--;
                    p.op.m_Progress = 0.9f;
                    continue;
                }
                if (p.op != null && !p.op.allowSceneActivation)
                {
                    p.op.m_Progress = 0.9f;
                    continue;
                }
                s_Pending.Remove(p);
                LoadNow(p.name, p.mode);
                if (p.op != null) p.op.Finish();
            }
        }

        internal static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            bool wasLoading = s_Loading;
            s_Loading = true;
            try
            {
                DoLoad(sceneName, mode);
            }
            finally
            {
                s_Loading = wasLoading;
            }
        }

        static void DoLoad(string sceneName, LoadSceneMode mode)
        {
            Action build;
            int buildIndex = s_Registered.FindIndex(n => string.Equals(n, sceneName, StringComparison.OrdinalIgnoreCase));
            // Unlike Unity, which logs an error and loads nothing for a scene not in the build, an
            // unknown name here gives a new empty scene with build index -1. In Single mode it
            // still unloads every other scene except DontDestroyOnLoad.
            if (!s_Builders.TryGetValue(sceneName ?? "", out build))
                Debug.LogWarning("Scene '" + sceneName + "' is not registered; loading an empty scene.");
            else sceneName = s_Registered[buildIndex];
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData d in new List<SceneData>(s_Scenes.Values))
                    if (d.handle != DontDestroyOnLoadHandle) Unload(d.handle);
            }
            SceneData nd = new SceneData { handle = s_NextHandle++, name = sceneName, buildIndex = buildIndex, loaded = true };
            s_Scenes[nd.handle] = nd;
            if (mode == LoadSceneMode.Single)
            {
                s_Active = nd.handle;
            }
            Scene scene = new Scene(nd.handle);
            if (build != null)
            {
                int saved = EngineCore.s_BuildSceneHandle;
                EngineCore.s_BuildSceneHandle = nd.handle;
                EngineCore.BeginDefer();
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    EngineCore.s_BuildSceneHandle = saved;
                    EngineCore.EndDefer();
                }
            }
            UnityAction<Scene, LoadSceneMode> h = sceneLoaded;
            if (h != null)
            {
                foreach (Delegate d in h.GetInvocationList())
                {
                    try { ((UnityAction<Scene, LoadSceneMode>)d)(scene, mode); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            if (buildIndex >= 0) EngineCore.CallLevelWasLoaded(buildIndex);
        }
    }
}
