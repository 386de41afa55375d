// Stand-in for UnityEngine.SceneManagement: scenes are built by the host from its scene table
// (name to the components of the root objects); a load takes effect at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string m_Name; internal int m_Index;
        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_Index; } }
        public bool isLoaded { get { return m_Name != null; } }
        public bool IsValid() { return m_Name != null; }
        public GameObject[] GetRootGameObjects() { return Engine.RootObjects().Where(g => !g.m_DontDestroy).ToArray(); }
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> s_Table = new List<(string, Action)>();
        static Scene s_Active;
        static (string name, AsyncOperation op)? s_Pending;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // The host's scene table, in build order.
        public static void RegisterScene(string name, Action build) { s_Table.RemoveAll(s => s.name == name); s_Table.Add((name, build)); }
        public static void ClearTable() { s_Table.Clear(); }
        internal static void Reset() { s_Active = default(Scene); s_Pending = null; sceneLoaded = null; }

        public static int sceneCountInBuildSettings { get { return s_Table.Count; } }
        public static Scene GetActiveScene() { return s_Active; }

        public static void LoadScene(string name) { LoadSceneAsync(name); }
        public static void LoadScene(int index) { LoadSceneAsync(index); }
        /// <summary>
        /// The mode argument is ignored, so an Additive load still destroys the current roots and
        /// replaces the scene. Unity instead keeps the scenes already loaded.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) { LoadSceneAsync(name); }
        public static AsyncOperation LoadSceneAsync(int index) { return LoadSceneAsync(s_Table[index].name); }
        /// <summary>
        /// The mode is ignored here as well, and sceneLoaded always reports Single.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!s_Table.Any(s => s.name == name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: not in the scene table"); return null; }
            var op = new AsyncOperation();
            bool done = false;
            op.m_IsDone = () => done;
            op.m_Progress = () => done ? 1f : 0.9f;
            s_Pending = (name, op);
            s_Done = () => done = true;
            return op;
        }
        static Action s_Done;

        // Loads the scene at once (the host's start).
        public static void LoadNow(string name) { LoadSceneAsync(name); ProcessPending(); }

        internal static void ProcessPending()
        {
            if (s_Pending == null || !s_Pending.Value.op.allowSceneActivation) return;
            string name = s_Pending.Value.name;
            Action done = s_Done;
            s_Pending = null;
            foreach (GameObject root in Engine.RootObjects().ToArray())
                if (!root.m_DontDestroy) Engine.DestroyNow(root);
            int index = s_Table.FindIndex(s => s.name == name);
            s_Active = new Scene { m_Name = name, m_Index = index };
            Time.LevelLoaded();
            s_Table[index].build();
            done();
            sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
        }
    }
}
