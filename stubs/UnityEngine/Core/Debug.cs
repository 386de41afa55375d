// Stand-in for UnityEngine.Debug: the log goes to standard output, so a run reads as a log.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(LogType type, object msg)
        {
            string s = msg == null ? "Null" : msg.ToString();
            Console.Out.WriteLine(type == LogType.Log ? s : type + ": " + s);
            Application.Log(s, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// This draws nothing, where Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
        /// <summary>
        /// This is always true here, where Unity gives false in a non-development player build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
    }
    public enum LogType { Error, Assert, Warning, Log, Exception }
}
