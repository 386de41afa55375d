// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with a real, runtime listener list, and
// the persistent calls a prefab wires up as the inspector would (target object, method, optional fixed argument).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;
    }

    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> m_Calls = new List<Delegate>();
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddPersistentCall(Object target, string method, string argument) { m_PersistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument }); }
        /// <summary>
        /// Unity binds each persistent call to one stored signature and argument mode. This looks
        /// the method up by name on each invoke, prefers one parameter when a fixed or dynamic
        /// argument exists, and parses the fixed argument from its string.
        /// </summary>
        protected void InvokePersistent(object dynamicArg)
        {
            foreach (PersistentCall p in m_PersistentCalls.ToArray())
            {
                if (!p.target) continue;
                MethodInfo m = p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == p.method && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length == (p.argument != null || dynamicArg != null ? 1 : 0) ? 0 : 1).FirstOrDefault();
                if (m == null) { Debug.LogError("Missing method " + p.method + " on " + p.target); continue; }
                ParameterInfo[] ps = m.GetParameters();
                object arg = ps.Length == 0 ? null : p.argument == null ? dynamicArg
                    : ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, p.argument) : Convert.ChangeType(p.argument, ps[0].ParameterType, CultureInfo.InvariantCulture);
                try { m.Invoke(p.target, ps.Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        protected void Add(Delegate call) { if (call != null) m_Calls.Add(call); }
        protected void Remove(Delegate call) { m_Calls.RemoveAll(c => c.Equals(call)); }
        protected Delegate[] Calls { get { return m_Calls.ToArray(); } }
        public void RemoveAllListeners() { m_Calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokePersistent(null); foreach (UnityAction c in Calls) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> c in Calls) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        /// <summary>
        /// Only arg0 reaches persistent calls here, and methods with two parameters are never
        /// matched.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0); foreach (UnityAction<T0, T1> c in Calls) c(arg0, arg1); }
    }
}
