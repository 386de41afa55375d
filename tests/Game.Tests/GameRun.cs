// Runs the real program in-process through the player's loop, each run in its own load context so that
// the game's statics start fresh, with its own persistent folder and settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class GameRun : IDisposable
    {
        class Context : AssemblyLoadContext
        {
            static readonly string[] Own = { "UnityEngine", "Plugins", "Game", "Player" };
            public Context() : base("game", true) { }
            protected override Assembly Load(AssemblyName name)
            {
                if (Array.IndexOf(Own, name.Name) < 0) return null;
                return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
            }
        }

        readonly Context m_Context = new Context();
        readonly object m_Host;
        readonly MethodInfo m_Command;
        readonly StringWriter m_Log = new StringWriter();
        readonly TextWriter m_Out = Console.Out;
        public readonly string Persistent;

        public GameRun(string persistent = null, string scene = null, Dictionary<string, string> settings = null)
        {
            Persistent = persistent ?? Directory.CreateTempSubdirectory("game-").FullName;
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DIR", Persistent);
            foreach (string key in new[] { "GAME_NETWORK", "GAME_SERVER", "GAME_URL_MAP", "GAME_FB_USER", "GAME_FB_FRIENDS", "GAME_ADS_FILL", "GAME_LANGUAGE", "GAME_PLATFORM" })
                Environment.SetEnvironmentVariable(key, settings != null && settings.TryGetValue(key, out string v) ? v : null);
            Console.SetOut(m_Log);
            Type host = m_Context.LoadFromAssemblyName(new AssemblyName("Player")).GetType("Player.Host");
            m_Host = Activator.CreateInstance(host, scene);
            m_Command = host.GetMethod("Command");
        }

        public string Do(params string[] commands)
        {
            string output = "";
            foreach (string c in commands) output += (string)m_Command.Invoke(m_Host, new object[] { c });
            return output;
        }
        public string Screen() { return Do("screen"); }

        // Changes a file of a persistent folder (the save, unless another is named) as JSON; returns the folder.
        public static string Edit(string folder, Action<JsonNode> edit, string file = "storage.json")
        {
            string path = Path.Combine(folder, file);
            JsonNode json = JsonNode.Parse(File.ReadAllText(path));
            edit(json);
            File.WriteAllText(path, json.ToJsonString());
            return folder;
        }

        // The save (or another file of the persistent folder) as the run has written it.
        public JsonNode Saved(string file = "storage.json") { return JsonNode.Parse(File.ReadAllText(Path.Combine(Persistent, file))); }

        // A restaurant's save whose first levels are passed with the stars given, their star gifts taken unless gift is 0.
        public static JsonObject Map(int id, int[] stars, int gift = 1)
        {
            return new JsonObject { ["_mapId"] = id, ["_owned"] = 1, ["_newId"] = new JsonArray(), ["_foods"] = new JsonArray(), ["_contents"] = new JsonArray(),
                ["_levs"] = new JsonArray(stars.Select((s, i) => (JsonNode)new JsonObject { ["_id"] = id * 100 + 1 + i, ["_star"] = s, ["_gift"] = gift, ["_scores"] = 100 * s, ["_times"] = 1 }).ToArray()) };
        }
        public static JsonObject Map(int id, int passed, int stars = 3, int gift = 1) { return Map(id, Enumerable.Repeat(stars, passed).ToArray(), gift); }

        // An assembly of the run's own load context ("Game", "UnityEngine", ...), for what only code can reach.
        public Assembly Assembly(string name) { return m_Context.Assemblies.First(a => a.GetName().Name == name); }

        // Runs half seconds until the screen matches, as a player watches it; fails with the screen after the limit.
        public string Until(string pattern, double seconds = 30)
        {
            for (double t = 0; ; t += 0.5)
            {
                string screen = Screen();
                if (Regex.IsMatch(screen, pattern)) return screen;
                if (t >= seconds) throw new Xunit.Sdk.XunitException("no " + pattern + " after " + seconds + " s:\n" + screen + "\nLog:\n" + Log.Substring(Math.Max(0, Log.Length - 3000)));
                Do("wait 0.5");
            }
        }
        public bool Quit { get { return (bool)m_Host.GetType().GetProperty("Quit").GetValue(m_Host); } }

        // Boots offline to the login screen and plays on to the island.
        public GameRun ToIsland()
        {
            Do("wait 5", "touch Play", "wait 8");
            return this;
        }
        public string Log { get { return m_Log.ToString(); } }

        public void Dispose()
        {
            Console.SetOut(m_Out);
            m_Context.Unload();
        }
    }
}
