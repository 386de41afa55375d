// Stand-in for the game server, the resource server (CDN) and the log server: the HTTP host on 127.0.0.1 and its paths.
//   /game/...  the game server (GameApi.cs)
//   /cdn/...   files of the CDN folder; a folder (a bundle "<name>.bdl") is sent as a zip of it, which the engine
//              stand-in's WWW/UnityWebRequest read as a bundle. The zip is the same bytes for the same files
//              (sorted entries, fixed times), so a version list may carry its Base64 SHA1.
//   /log       the log server: each post is one line of DATA/log.jsonl
//   /share/, /pay/  the share and purchase pages: a blank page
//   /admin/... set-up for tests (Admin below); the kept data is DATA/store.json, which may also be written before start.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public partial class Server
    {
        static readonly string[] CodeNames = { "SUCCESS", "FAILURE", "PARAMS_ERROR", "PROFILE_ERROR", "PROFILE_EXISTS",
            "PROFILE_NOT_EXISTS", "PAYMENT_ERROR", "PAYMENT_NOT_EXIST", "PAYMENT_FULFILLED", "PAYMENT_VERIFY_ERROR",
            "FB_AUTH_ERROR", "FB_AUTH_EXPIRE", "TOKEN_ERROR", "TOKEN_EXPIRE", "CHECKSUM_ERROR", "HTTP_ERR", "NET_TIMEOUT",
            "NET_ERR", "FB_LOGIN_ERR", "SESSION_ERROR", "SESSION_EXPIRE", "SESSION_HB_ERROR",
            "SESSION_SERVER_MAINTAINING_ERROR", "DATABASE_UNKNOWN", "RewardKeyError", "RewardKeyNotExistError",
            "RewardKeyAlreadyClaimedError", "RewardKeyExpireError" };
        readonly Dictionary<string, int> m_Codes = new Dictionary<string, int>();
        readonly object m_Gate = new object();
        readonly string m_Data, m_Cdn, m_AppSecret;
        HttpListener m_Listener;
        int m_LikeUsReward;
        internal JsonObject Store;
        public int Port { get; private set; }

        Server(string data, string cdn, string root, string appSecret)
        {
            m_Data = Path.GetFullPath(data);
            m_Cdn = Path.GetFullPath(cdn);
            m_AppSecret = appSecret;
            Directory.CreateDirectory(m_Data);
            LoadTables(root ?? Environment.GetEnvironmentVariable("GAME_ROOT") ?? FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory));
            string file = Path.Combine(m_Data, "store.json");
            Store = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
            foreach (string k in new[] { "players", "tokens", "rewardKeys" }) Store[k] ??= new JsonObject();
            foreach (string k in new[] { "complaints", "gifts", "rewards" }) Store[k] ??= new JsonArray();
            Store["config"] ??= new JsonObject { ["g"] = "", ["gv"] = "0", ["vipCustomer"] = 0 };
            Store["nextId"] ??= 100001;
        }

        public static Server Start(int port, string data, string cdn, string root = null, string appSecret = "YOUR_APP_SECRET")
        {
            var s = new Server(data, cdn, root, appSecret);
            for (int tries = 0; s.m_Listener == null; tries++)
            {
                int p = port;
                if (p == 0)
                {
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    p = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try { l.Start(); s.m_Listener = l; s.Port = p; }
                catch (HttpListenerException) when (port == 0 && tries < 20) { }
            }
            new Thread(() =>
            {
                while (s.m_Listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = s.m_Listener.GetContext(); } catch (Exception) { break; }
                    ThreadPool.QueueUserWorkItem(_ => s.Serve(c));
                }
            }) { IsBackground = true }.Start();
            return s;
        }

        public void Stop() { m_Listener.Close(); }

        static string FindRoot(string dir)
        {
            for (; dir != null; dir = Path.GetDirectoryName(dir))
                if (Directory.Exists(Path.Combine(dir, "Assets", "StreamingAssets"))) return dir;
            return null;
        }

        // Row 0 of the client's tables: the error numbers (httperrorcode) and the like-us reward (globals.likeusReward).
        void LoadTables(string root)
        {
            string sa = root == null ? null : Path.Combine(root, "Assets", "StreamingAssets");
            JsonNode Row(string table)
            {
                string f = sa == null || !Directory.Exists(sa) ? null
                    : Directory.GetFiles(sa, table + ".json", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault();
                return f == null ? null : JsonNode.Parse(File.ReadAllText(f)) is JsonArray a && a.Count > 0 ? a[0] : null;
            }
            if (Row("httperrorcode") is JsonObject codes)
                foreach (var kv in codes)
                    if (int.TryParse(kv.Value?.ToString(), out int v)) m_Codes[kv.Key] = v;
            m_LikeUsReward = Int(Row("globals")?["likeusReward"]);
        }

        internal int C(string name) { return m_Codes.TryGetValue(name, out int v) ? v : Array.IndexOf(CodeNames, name); }

        void Save()
        {
            string file = Path.Combine(m_Data, "store.json");
            File.WriteAllText(file + ".tmp", Store.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(file + ".tmp", file, true);
        }

        void Serve(HttpListenerContext c)
        {
            int status = 404;
            byte[] body = new byte[0];
            string type = "text/plain";
            string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath);
            try
            {
                string text = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (m_Gate)
                {
                    object r = Route(c.Request.HttpMethod, path, c.Request.QueryString, text);
                    if (r is JsonNode n) { status = 200; type = "application/json"; body = Encoding.UTF8.GetBytes(n.ToJsonString()); }
                    else if (r is byte[] b) { status = 200; type = "application/octet-stream"; body = b; }
                    else if (r is string s) { status = 200; type = "text/html"; body = Encoding.UTF8.GetBytes(s); }
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(e.Message);
                Console.Error.WriteLine(e);
            }
            Console.WriteLine(c.Request.HttpMethod + " " + path + " " + status);
            c.Response.StatusCode = status;
            c.Response.ContentType = type;
            c.Response.ContentLength64 = body.Length;
            c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }

        object Route(string method, string path, NameValueCollection q, string body)
        {
            object r = null;
            if (path.StartsWith("/game/")) r = Game(method, path.Substring(5), q, body);
            else if (path.StartsWith("/admin/")) r = Admin(method, path.Substring(6), JsonNode.Parse(body == "" ? "{}" : body));
            else if (path == "/log" && method == "POST")
            {
                File.AppendAllText(Path.Combine(m_Data, "log.jsonl"), body.Replace("\r", " ").Replace("\n", " ") + "\n");
                return new JsonObject();
            }
            else if (path.StartsWith("/share/") || path.StartsWith("/pay/")) return "<html><body></body></html>";
            else if (path.StartsWith("/cdn/") && method == "GET" && !path.Split('/').Contains(".."))
            {
                string full = Path.Combine(m_Cdn, path.Substring(5));
                return Directory.Exists(full) ? Zip(full) : File.Exists(full) ? File.ReadAllBytes(full) : null;
            }
            if (r != null) Save();
            return r;
        }

        static byte[] Zip(string dir)
        {
            var ms = new MemoryStream();
            using (var z = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    ZipArchiveEntry e = z.CreateEntry(Path.GetRelativePath(dir, f).Replace('\\', '/'));
                    e.LastWriteTime = new DateTimeOffset(1980, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using (Stream s = e.Open()) s.Write(File.ReadAllBytes(f));
                }
            return ms.ToArray();
        }

        // Test set-up, POST with a JSON body (GET store returns the kept data):
        //   reward    {playerId, type, content:{energy,diamond,coin}, info:{title,message}}  a reward letter
        //   rewardkey {key, energy, diamond, coin, expire (ms since 1970, 0 = never)}      a reward key
        //   reply     {playerId, reply_message}                                           a support reply (unread)
        //   gift      {from, to, type, ask, status, amount, name}                          a gift between Facebook ids
        //   config    {g, gv, vipCustomer}                                                 the login answer's A/B group, VIP switch
        //   expire    {playerId}                                                           the player's token expires
        JsonNode Admin(string method, string path, JsonNode r)
        {
            if (method == "GET") return path == "/store" ? Store : null;
            string pid = Str(r["playerId"]);
            switch (path)
            {
                case "/reward": return AddLetter(pid, Int(r["type"]), r["content"], r["info"]);
                case "/rewardkey":
                    return Store["rewardKeys"][Str(r["key"])] = new JsonObject { ["energy"] = Int(r["energy"]), ["diamond"] = Int(r["diamond"]),
                        ["coin"] = Int(r["coin"]), ["expire"] = Long(r["expire"]), ["used"] = new JsonArray() };
                case "/reply": return AddComplaint(pid, 1, r);
                case "/gift":
                    return AddGift(Str(r["from"]), Str(r["to"]), Int(r["type"]), r["ask"] is JsonNode a && (bool)a, Int(r["status"]), Int(r["amount"]), Str(r["name"]));
                case "/config":
                    foreach (var kv in r.AsObject().ToList()) Store["config"][kv.Key] = kv.Value?.DeepClone();
                    return Store["config"];
                case "/expire":
                    foreach (var t in Store["tokens"].AsObject().Where(t => Str(t.Value["pid"]) == pid)) t.Value["seen"] = 0;
                    return new JsonObject();
            }
            return null;
        }
    }
}
