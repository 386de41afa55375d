// Stand-in for the phone's Java side (AndroidJavaObject, AndroidJavaClass). No Java runs here: the plug-in
// manager keeps the Java-side plug-ins of the configuration it is given ("loadPlugin"; those whose className is a
// Java class name) and lists them per service ("getPluginList"), so the plug-in layer starts. Its pay-service caller
// is the store's billing: the products asked for are answered as they were asked (no store prices); a payment always
// comes back unpaid (declined by the store); the unfinished purchases it answers are those in Unconsumed, which
// nothing here fills (only a test puts a paid one there); consume takes one out. Billing answers reach the plug-in
// layer's message object after the frame, as Java's UnitySendMessage would. The URL that opened the app (the OS
// service's unprocessed URL request) is the GAME_LAUNCH_URL setting, handed over once. The OS service's locale has
// the region of GAME_REGION (default US); its privacy (GDPR) dialog is written to the log and answered as GAME_GDPR
// says ("agree", or "close" to shut it unanswered; unset, it stays open); the local notifications it schedules are
// kept in Notifications and logged, and clearing them empties it. The device is model "Headless", with the host's
// OS and memory. Every other call does nothing, and a call for a value answers empty.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly List<(string id, string cls, int[] services)> s_JavaPlugins = new List<(string, string, int[])>();
        public static readonly List<JObject> Unconsumed = new List<JObject>();
        public static readonly List<JObject> Notifications = new List<JObject>();
        static readonly List<string> s_Answers = new List<string>();
        const string kPayCaller = "getPayServiceCaller", kOSCaller = "getOSServiceCaller";
        static string s_LaunchUrl = Environment.GetEnvironmentVariable("GAME_LAUNCH_URL");
        readonly string m_ClassName;
        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        public void Call(string methodName, params object[] args)
        {
            if (m_ClassName == kPayCaller) { Billing(methodName, args); return; }
            if (m_ClassName == kOSCaller) { OS(methodName, args); return; }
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
            if (methodName == kPayCaller || methodName == kOSCaller) return (T)(object)new AndroidJavaObject(methodName);
            if (methodName == "getLocale") return (T)(object)new JObject { ["region"] = Environment.GetEnvironmentVariable("GAME_REGION") ?? "US" }.ToString(Newtonsoft.Json.Formatting.None);
            if (methodName == "getDeviceModel") return (T)(object)"Headless";
            if (methodName == "getOSVersion") return (T)(object)System.Runtime.InteropServices.RuntimeInformation.OSDescription;
            if (methodName == "getTotalRAMInBytes") return (T)(object)GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
            if (methodName == "getUnprocessedURLRequest") { string url = s_LaunchUrl ?? ""; s_LaunchUrl = null; return (T)(object)url; }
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

        void Billing(string methodName, object[] args)
        {
            string context = (string)args[args.Length - 1];
            switch (methodName)
            {
                case "requestProductList":
                    Answer("GetProductListOver", context, 0, null, new JObject { ["items"] = new JArray(((string[])args[0]).Select(id => new JObject { ["productId"] = id })) });
                    break;
                case "pay":
                    JObject pay = JObject.Parse((string)args[0]);
                    Answer("PaymentOver", context, 2, "The payment was declined", new JObject { ["productId"] = pay["productId"], ["payload"] = pay["payload"] });
                    break;
                case "requestUnfinished":
                    Answer("GetUnfinishedOver", context, 0, null, new JObject { ["items"] = new JArray(Unconsumed) });
                    break;
                case "consume":
                    JObject info = JObject.Parse((string)args[0]);
                    Unconsumed.RemoveAll(p => (string)p["paymentId"] == (string)info["paymentId"]);
                    Answer("ConsumeOver", context, 0, null, info);
                    break;
            }
        }
        void OS(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "showGDPR":
                    Debug.Log("[OS] GDPR dialog: " + args[0] + ": " + args[1] + " [" + args[2] + ": " + args[3] + "] [" + args[4] + "]");
                    string answer = Environment.GetEnvironmentVariable("GAME_GDPR");
                    if (answer == "agree" || answer == "close") Answer("GDPR", null, 0, null, new JObject(), 2, answer == "agree" ? 1 : 2);
                    break;
                case "scheduleLocalNotifications":
                    foreach (JToken n in (JArray)JObject.Parse((string)args[0])["notifications"] ?? new JArray()) Notifications.Add((JObject)n);
                    Debug.Log("[OS] local notifications scheduled: " + args[0]);
                    break;
                case "clearLocalNotifications":
                    Notifications.Clear();
                    Debug.Log("[OS] local notifications cleared");
                    break;
            }
        }
        static void Answer(string name, string context, int err, string errmsg, JObject data, int service = 1, int value = 0)
        {
            string plugin = s_JavaPlugins.FirstOrDefault(p => p.services.Contains(service)).id;
            if (s_Answers.Count == 0) Engine.AfterFrame += Deliver;
            s_Answers.Add(new JObject { ["name"] = name, ["context"] = context, ["pluginId"] = plugin, ["err"] = err, ["channelErrno"] = err == 0 ? 0 : 6,
                ["errmsg"] = errmsg, ["data"] = data.ToString(Newtonsoft.Json.Formatting.None), ["value"] = value }.ToString(Newtonsoft.Json.Formatting.None));
        }
        static void Deliver()
        {
            Engine.AfterFrame -= Deliver;
            string[] answers = s_Answers.ToArray();
            s_Answers.Clear();
            foreach (string a in answers) GameObject.Find("__Drarevex_PluginMessageListener__")?.SendMessage("OnPluginMessage", a);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
