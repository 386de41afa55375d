// Stand-in for the phone's Java side (AndroidJavaObject, AndroidJavaClass): a plain object with no Java
// plug-ins behind it. Calls do nothing; a call for a value answers empty (no plug-ins listed, no data).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_ClassName;
        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Empty<T>(); }
        public T Get<T>(string fieldName) { return Empty<T>(); }
        public void Set<T>(string fieldName, T value) { }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return Empty<T>(); }
        public T GetStatic<T>(string fieldName) { return Empty<T>(); }
        internal static T Empty<T>()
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
