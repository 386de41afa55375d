// The stand-in's frame loop, which Unity runs itself: the life-cycle messages in Unity's order,
// coroutines, Invoke, destruction at the end of the frame and scene changes. The host calls Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> s_DestroyQueue = new List<(Object, float)>();
        class InvokeEntry { public MonoBehaviour mb; public string method; public float due, repeat; }
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static event Action AfterFrame;

        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray()) go.m_Destroyed = true;
            s_Objects.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear(); s_Invokes.Clear();
            Time.Reset();
            PlayerPrefs.Reset();
            SceneManager.Reset();
            Application.Reset();
            AssetBundle.Reset();
            Resources.Reset();
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        public static IEnumerable<GameObject> AllSceneObjects() { return s_Objects.Where(g => !g.m_Destroyed && !g.transform.root.gameObject.m_IsAsset).ToArray(); }
        public static IEnumerable<GameObject> RootObjects() { return AllSceneObjects().Where(g => g.transform.parent == null); }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (s_Methods.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type b = t; b != null && m == null; b = b.BaseType)
                m = b.GetMethods(All).Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return s_Methods[(t, name)] = m;
        }

        // Calls a message on a MonoBehaviour; an IEnumerator result runs as a coroutine. False when it has no such method.
        public static bool Invoke(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object r = m.Invoke(mb, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
                if (r is IEnumerator e && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return true;
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.m_Awoken) return;
            mb.m_Awoken = true;
            Invoke(mb, "Awake");
        }
        static void Enable(MonoBehaviour mb)
        {
            if (mb.m_EnabledCalled || mb.m_Destroyed) return;
            mb.m_EnabledCalled = true;
            Invoke(mb, "OnEnable");
        }
        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnabledCalled) return;
            mb.m_EnabledCalled = false;
            Invoke(mb, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
            {
                Awake(mb);
                if (mb.enabled && mb.gameObject.activeInHierarchy) Enable(mb);
            }
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !b.gameObject.activeInHierarchy) return;
            if (mb.enabled) { Awake(mb); Enable(mb); } else Disable(mb);
        }

        // Runs Awake and OnEnable on a tree that has just come into the scene (an instantiated clone).
        public static void Activate(GameObject root)
        {
            if (root.activeInHierarchy) ActiveChanged(root, true);
        }
        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_Destroyed) continue;
                if (active)
                {
                    if (!go.activeInHierarchy) return;
                    Awake(mb);
                    if (mb.enabled && go.activeInHierarchy) Enable(mb);
                }
                else { Disable(mb); StopCoroutines(mb, x => true); }
            }
            foreach (Transform t in go.transform.m_Children.ToArray())
                if (t.gameObject.m_Active) ActiveChanged(t.gameObject, active);
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed)
                    foreach (Component c in go.m_Components.ToArray())
                        if (c is MonoBehaviour mb) yield return mb;
        }

        // Runs every pending Start, as Unity does before a frame's updates and before it handles input.
        public static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.m_Started && mb.m_Awoken && !mb.m_Destroyed && mb.isActiveAndEnabled) { mb.m_Started = true; Invoke(mb, "Start"); }
        }

        /// <summary>
        /// This loop never sends FixedUpdate, which Unity calls on its fixed timestep.
        /// </summary>
        public static void Frame()
        {
            RunStarts();
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Invoke(mb, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Invoke(mb, "LateUpdate");
            foreach (GameObject go in s_Objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components.ToArray())
                        if (!c.m_Destroyed && (!(c is Behaviour b) || b.enabled)) c.EngineUpdate();
            RunCoroutines(true);
            foreach (var d in s_DestroyQueue.Where(d => d.due <= Time.time).ToArray())
            {
                s_DestroyQueue.Remove(d);
                if (d.obj) DestroyNow(d.obj);
            }
            SceneManager.ProcessPending();
            Input.NextFrame();
            Time.Advance();
            AfterFrame?.Invoke();
        }

        public static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in Behaviours()) if (mb.isActiveAndEnabled) Invoke(mb, message, arg);
        }

        // ---- destruction
        internal static void QueueDestroy(Object obj, float t) { s_DestroyQueue.Add((obj, Time.time + t)); }
        /// <summary>
        /// Destroying a Transform here falls to the last branch and only marks it destroyed, where
        /// Unity refuses with an error and leaves the Transform in place.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                DestroyTree(go);
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb) { Disable(mb); StopCoroutines(mb, x => true); CancelInvoke(mb, null); if (mb.m_Awoken) Invoke(mb, "OnDestroy"); }
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }
        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); CancelInvoke(mb, null); if (mb.m_Awoken) Invoke(mb, "OnDestroy"); }
            foreach (Transform t in go.transform.m_Children.ToArray()) DestroyTree(t.gameObject);
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in owner.m_Coroutines.Where(which).ToArray()) Finish(co);
        }
        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
            s_Coroutines.Remove(co);
        }
        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds ws) return Time.time >= co.m_WaitUntil;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            return co.m_StartFrame < Time.frameCount;
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (!co.m_Done && Ready(co, endOfFrame)) Step(co);
        }
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is Coroutine)) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = cur;
                co.m_StartFrame = Time.frameCount;
                if (cur is WaitForSeconds ws) co.m_WaitUntil = Time.time + ws.m_Seconds;
                if (cur is AsyncOperation op && op.isDone) continue;
                if (cur is Coroutine c2 && c2.m_Done) continue;
                return;
            }
        }

        // ---- Invoke
        internal static void AddInvoke(MonoBehaviour mb, string m, float t, float repeat) { s_Invokes.Add(new InvokeEntry { mb = mb, method = m, due = Time.time + t, repeat = repeat }); }
        internal static void CancelInvoke(MonoBehaviour mb, string m) { s_Invokes.RemoveAll(e => e.mb == (object)mb && (m == null || e.method == m)); }
        internal static bool IsInvoking(MonoBehaviour mb, string m) { return s_Invokes.Any(e => e.mb == (object)mb && (m == null || e.method == m)); }
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.due > Time.time || !s_Invokes.Contains(e)) continue;
                if (e.mb.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (e.repeat > 0) e.due += e.repeat; else s_Invokes.Remove(e);
                // An entry runs only while its behaviour is active and enabled. Unity keeps
                // calling Invoke and InvokeRepeating targets after the script is disabled.
                if (e.mb.isActiveAndEnabled) Invoke(e.mb, e.method);
            }
        }

        // Sends OnApplicationPause / OnApplicationQuit, as the phone's host would.
        public static void ApplicationPause(bool paused) { SendToAll("OnApplicationPause", paused); }
        public static void ApplicationQuit() { SendToAll("OnApplicationQuit", null); }
    }
}
