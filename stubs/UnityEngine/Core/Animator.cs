// Stand-in for UnityEngine.Animator: keeps its parameters and current state, and fires the animation
// events that the prefab file lists for a state or trigger ("event = KEY SECONDS Message [arg]"), after
// their delay, as the clips would. KEY is a trigger, a state given to Play, "param=value" for
// SetInteger/SetBool, or "entry" for the state it enters when it becomes active.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        readonly List<(string key, float delay, string message, string arg)> m_Events = new List<(string, float, string, string)>();
        readonly List<(float due, string message, string arg)> m_Scheduled = new List<(float, string, string)>();
        int m_LastFrame = -2;
        float m_Clock;

        public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;
        public float speed { get; set; } = 1f;
        public string currentState { get; private set; }
        /// <summary>
        /// Always true in this stub, even with no controller assigned; Unity reports false until
        /// the Animator has a valid controller and is ready.
        /// </summary>
        public bool isInitialized { get { return true; } }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        internal void AddEvent(string spec)
        {
            string[] p = spec.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            m_Events.Add((p[0], float.Parse(p[1], CultureInfo.InvariantCulture), p[2], p.Length > 3 ? p[3] : null));
        }

        public static int StringToHash(string name)
        {
            int h = 0;
            unchecked { foreach (char c in name) h = h * 31 + c; }
            s_Names[h] = name;
            return h;
        }
        static string Name(int hash) { return s_Names.TryGetValue(hash, out string n) ? n : hash.ToString(); }

        void Fire(string key)
        {
            var events = m_Events.Where(e => e.key == key).ToList();
            if (events.Count == 0) return;
            currentState = key;
            m_Scheduled.Clear();
            foreach (var e in events) m_Scheduled.Add((m_Clock + e.delay, e.message, e.arg));
            if (events.Any(e => e.delay <= 0)) RunDue();
        }

        internal override void EngineUpdate()
        {
            if (m_LastFrame != Time.frameCount - 1 && m_LastFrame != Time.frameCount) { m_LastFrame = Time.frameCount; Fire("entry"); }
            m_LastFrame = Time.frameCount;
            Update((updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime));
        }

        public void Update(float deltaTime)
        {
            m_Clock += deltaTime * speed;
            RunDue();
        }

        void RunDue()
        {
            foreach (var s in m_Scheduled.Where(s => s.due <= m_Clock).ToArray())
            {
                if (!m_Scheduled.Remove(s)) continue;
                object arg = s.arg;
                if (s.arg != null && int.TryParse(s.arg, out int i)) arg = i;
                if (gameObject != null && !m_Destroyed) gameObject.SendMessage(s.message, arg, SendMessageOptions.RequireReceiver);
            }
        }

        public void SetTrigger(string name) { m_Params[name] = true; Fire(name); }
        public void SetTrigger(int id) { SetTrigger(Name(id)); }
        public void ResetTrigger(string name) { m_Params[name] = false; }
        public void ResetTrigger(int id) { ResetTrigger(Name(id)); }
        public void SetInteger(string name, int value) { m_Params[name] = value; Fire(name + "=" + value); }
        public void SetInteger(int id, int value) { SetInteger(Name(id), value); }
        public int GetInteger(string name) { return m_Params.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetBool(string name, bool value) { m_Params[name] = value; Fire(name + "=" + (value ? "true" : "false")); }
        public void SetBool(int id, bool value) { SetBool(Name(id), value); }
        public bool GetBool(string name) { return m_Params.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(Name(id), value); }
        public float GetFloat(string name) { return m_Params.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        /// <summary>
        /// Layer and normalizedTime are ignored in this stub, which only fires the events listed
        /// for the state; Unity starts the state on that layer at that normalized time.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { Fire(stateName); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { Play(Name(stateNameHash), layer, normalizedTime); }
        /// <summary>
        /// The duration is ignored and the state is entered at once, where Unity blends into it
        /// over that time.
        /// </summary>
        public void CrossFade(string stateName, float duration) { Play(stateName); }
        public void Rebind() { m_Params.Clear(); }
    }

    public class RuntimeAnimatorController : Object { }
}
