/*
 * Runs the game server in-process for tests: it starts on port 0 with a fresh temp data folder and
 * hands out settings that point the game at it. Admin and Store go through the server's admin
 * routes over one shared HttpClient, blocking on each call. Records parses the log file the server
 * writes. Publish lays out bundle folders and version lists under the CDN folder. Dispose stops
 * the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Game.Tests
{
    // The server stand-in in-process on a free port, with its own data and CDN folders.
    public sealed class TestServer : IDisposable
    {
        /// <summary>
        /// Static and shared by all instances; every call blocks on Result.
        /// </summary>
        static readonly HttpClient s_Http = new HttpClient();
        public readonly string Data = Directory.CreateTempSubdirectory("server-").FullName;
        public readonly GameServer.Server Server;
        public string Url { get { return "http://127.0.0.1:" + Server.Port; } }
        public string Cdn { get { return Path.Combine(Data, "cdn", "android", "1.0.0"); } }
        public TestServer() { Server = GameServer.Server.Start(0, Data, Path.Combine(Data, "cdn")); }

        public Dictionary<string, string> Settings(string platform = null)
        {
            return new Dictionary<string, string> { { "GAME_NETWORK", "wifi" }, { "GAME_SERVER", Url }, { "GAME_PLATFORM", platform } };
        }
        /// <summary>
        /// EnsureSuccessStatusCode throws on a non-success reply, which fails the test at this
        /// call.
        /// </summary>
        public void Admin(string path, string json) { s_Http.PostAsync(Url + "/admin/" + path, new StringContent(json)).Result.EnsureSuccessStatusCode(); }
        /// <summary>
        /// Each access fetches and parses a fresh snapshot, so a read after the game changes the
        /// server sees the change.
        /// </summary>
        public JsonNode Store { get { return JsonNode.Parse(s_Http.GetStringAsync(Url + "/admin/store").Result); } }
        /// <summary>
        /// The first player in the store's object order.
        /// </summary>
        public JsonNode Player { get { return Store["players"].AsObject().First().Value; } }
        // The log server's records, in the order sent: (type, value).
        public List<(string type, JsonNode value)> Records
        {
            get
            {
                string f = Path.Combine(Data, "log.jsonl");
                // Each file line is one batch, and its content.actions array is flattened; with no
                // file yet, the result is an empty list.
                return (File.Exists(f) ? File.ReadAllLines(f) : new string[0]).SelectMany(l => JsonNode.Parse(l)["content"]["actions"].AsArray())
                    .Select(a => ((string)a["type"], a["value"])).ToList();
            }
        }

        // Puts the installed bundle of a group (changed by edit) on the CDN as version ver, listed with its
        // hash and size (or the hash given); the CDN's version list names ver and the groups put there.
        public void Publish(string ver, string group, Action<string> edit = null, string hash = null)
        {
            string dir = Path.Combine(Cdn, ver, group, group + ".bdl");
            CopyDir(Path.Combine(Root, "Assets", "StreamingAssets", group, group + ".bdl"), dir);
            edit?.Invoke(dir);
            // The bundle is fetched back over HTTP so that the hash and size describe the bytes
            // the server serves for that path.
            byte[] zip = s_Http.GetByteArrayAsync(Url + "/cdn/android/1.0.0/" + ver + "/" + group + "/" + group + ".bdl").Result;
            Directory.CreateDirectory(Path.Combine(Cdn, ver, "ver"));
            // Each group's list has a header line and one entry: file name, Base64 SHA-1 (or the
            // given hash), byte length, then 0.
            File.WriteAllText(Path.Combine(Cdn, ver, "ver", group + ".ver.txt"),
                "Ver:" + ver + "|FileCount:1\n" + group + ".bdl|" + (hash ?? Convert.ToBase64String(SHA1.HashData(zip))) + "|" + zip.Length + "|0\n");
            string all = Path.Combine(Cdn, "ver", "all.ver.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(all));
            // The first line of all.ver.txt is replaced by the new version; the group lines after
            // it are kept, and group is added only if it is not already listed.
            List<string> groups = File.Exists(all) ? File.ReadAllLines(all).Skip(1).ToList() : new List<string>();
            File.WriteAllLines(all, new[] { "Ver:" + ver }.Concat(groups.Contains(group) ? groups : groups.Append(group)));
        }

        public void Dispose() { Server.Stop(); }

        internal static readonly string Root = FindRoot(AppContext.BaseDirectory);
        /// <summary>
        /// Walks up from the test binaries to the first folder holding Assets/StreamingAssets; past
        /// the root, GetDirectoryName returns null and Path.Combine throws.
        /// </summary>
        static string FindRoot(string dir) { return Directory.Exists(Path.Combine(dir, "Assets", "StreamingAssets")) ? dir : FindRoot(Path.GetDirectoryName(dir)); }
        internal static void CopyDir(string from, string to)
        {
            // Copies every file recursively, overwriting existing ones and creating subfolders as
            // needed; empty folders are not copied.
            foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, f));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(f, target, true);
            }
        }
    }
}
