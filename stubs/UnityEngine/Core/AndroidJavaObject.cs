// Stand-in for the phone's Java side (AndroidJavaObject, AndroidJavaClass). No Java runs here: the plug-in
// manager keeps the Java-side plug-ins of the configuration it is given ("loadPlugin"; those whose className is a
// Java class name) and lists them per service ("getPluginList"), so the plug-in layer starts; every other call
// does nothing, and a call for a value answers empty.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly List<(string id, string cls, int[] services)> s_JavaPlugins = new List<(string, string, int[])>();
        readonly string m_ClassName;
        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        public void Call(string methodName, params object[] args)
        {
            if (methodName != "loadPlugin" || !(args[0] is string json)) return;
            s_JavaPlugins.Clear();
            foreach (JToken p in (JArray)JObject.Parse(json)["plugins"] ?? new JArray())
                if (((string)p["className"] ?? "").Contains("."))
                    s_JavaPlugins.Add(((string)p["id"], (string)p["className"], p["services"]?.Select(s => (int)s).ToArray() ?? new int[0]));
        }
        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "getPluginList" && typeof(T) == typeof(string))
                return (T)(object)string.Join("|", s_JavaPlugins.Where(p => p.services.Contains((int)args[0])).Select(p => p.id + "|" + p.cls + "|1.0"));
            return Empty<T>();
        }
        public T Get<T>(string fieldName) { return Empty<T>(); }
        public T CallStatic<T>(string methodName, params object[] args) { return Empty<T>(); }
        public void CallStatic(string methodName, params object[] args) { }
        static T Empty<T>()
        {
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
            return default(T);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
