// Stand-in for UnityEngine.Application. Its settings come from environment variables (see README):
// GAME_PERSISTENT_DIR, GAME_ROOT, GAME_PLATFORM, GAME_NETWORK, GAME_LANGUAGE.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string Env(string name, string def) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? def : v; }

        public static string rootPath
        {
            get
            {
                string root = Env("GAME_ROOT", null);
                if (root != null) return root;
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Game.slnx"))) return d.FullName;
                return Directory.GetCurrentDirectory();
            }
        }
        public static string persistentDataPath
        {
            get
            {
                string p = Env("GAME_PERSISTENT_DIR", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-persistent"));
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
        public static string streamingAssetsPath { get { return Path.Combine(rootPath, "Assets", "StreamingAssets"); } }
        public static string dataPath { get { return Path.Combine(rootPath, "Assets"); } }
        public static RuntimePlatform platform { get { return (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Env("GAME_PLATFORM", "Android")); } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static NetworkReachability internetReachability
        {
            get
            {
                switch (Env("GAME_NETWORK", "none"))
                {
                    case "wifi": return NetworkReachability.ReachableViaLocalAreaNetwork;
                    case "carrier": return NetworkReachability.ReachableViaCarrierDataNetwork;
                    default: return NetworkReachability.NotReachable;
                }
            }
        }
        public static SystemLanguage systemLanguage { get { return (SystemLanguage)Enum.Parse(typeof(SystemLanguage), Env("GAME_LANGUAGE", "English")); } }
        public static string version { get { return Env("GAME_VERSION", "1.0.0"); } }
        public static string identifier { get { return "com.restaurant.cooking"; } }
        public static string productName { get { return "Restaurant"; } }
        /// <summary>
        /// Starts at 30 in this stub; Unity's default is -1, which leaves the platform's own rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// The stack trace handed on is the message itself for exceptions and empty otherwise, not
        /// a real trace as Unity gives.
        /// </summary>
        internal static void Log(string s, LogType type) { logMessageReceived?.Invoke(s, type == LogType.Exception ? s : "", type); }

        public static bool quitRequested { get; private set; }
        /// <summary>
        /// Only sets quitRequested and prints a line; Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() { quitRequested = true; Console.Out.WriteLine("Application.Quit"); }
        /// <summary>
        /// Only prints the URL in this stub, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
        internal static void Reset() { quitRequested = false; logMessageReceived = null; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
}
