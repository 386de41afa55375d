// Stand-in for asset loading: an asset bundle `<name>.bdl` is a folder of that name (or a zip of that folder,
// as the resource server sends it); its assets are its files, found by file name without extension or by
// path. A TextAsset is a file's text and bytes, a GameObject a `.prefab` file in the plain form of Prefab.cs.
// Art (Sprite, Texture2D, AudioClip, SpriteAtlas, Material...) is a blank placeholder made for any name asked.
// Resources.Load reads Assets/Resources the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    internal class AssetSource
    {
        readonly Dictionary<string, Func<byte[]>> m_Files = new Dictionary<string, Func<byte[]>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> m_Cache = new Dictionary<string, Object>();
        readonly string m_Label;

        internal AssetSource(string label) { m_Label = label; }
        internal static AssetSource FromFolder(string dir)
        {
            var s = new AssetSource(dir);
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    string file = f;
                    s.m_Files[Path.GetRelativePath(dir, f).Replace('\\', '/')] = () => File.ReadAllBytes(file);
                }
            return s;
        }
        internal static AssetSource FromZip(byte[] zip, string label)
        {
            var s = new AssetSource(label);
            using (var z = new ZipArchive(new MemoryStream(zip)))
                foreach (ZipArchiveEntry e in z.Entries.Where(e => !e.FullName.EndsWith("/")))
                {
                    var ms = new MemoryStream();
                    using (Stream st = e.Open()) st.CopyTo(ms);
                    byte[] data = ms.ToArray();
                    s.m_Files[e.FullName] = () => data;
                }
            return s;
        }
        internal IEnumerable<string> Names { get { return m_Files.Keys; } }

        string Find(string name, Type type)
        {
            name = name.Replace('\\', '/').Trim('/');
            string noExt = Path.ChangeExtension(name, null);
            bool wantPrefab = typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type);
            foreach (string key in m_Files.Keys.OrderBy(k => k.Length))
            {
                bool isPrefab = key.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase);
                if (type != null && type != typeof(Object) && wantPrefab != isPrefab) continue;
                string k = Path.ChangeExtension(key, null);
                if (k.Equals(noExt, StringComparison.OrdinalIgnoreCase) || ("/" + k).EndsWith("/" + noExt, StringComparison.OrdinalIgnoreCase)
                    || ("/" + noExt).EndsWith("/" + k, StringComparison.OrdinalIgnoreCase))
                    return key;
            }
            return null;
        }

        internal Object Load(string name, Type type)
        {
            type = type ?? typeof(Object);
            string cacheKey = name + "|" + type.FullName;
            if (m_Cache.TryGetValue(cacheKey, out Object cached) && cached) return cached;
            Object result = null;
            // Art types get a new blank object named after the path for any name asked, even one
            // the bundle or Resources folder does not hold, where Unity returns null for an asset
            // it can't find.
            bool placeholder = type != typeof(Object) && type != typeof(GameObject) && type != typeof(TextAsset) && !typeof(Component).IsAssignableFrom(type);
            if (placeholder)
            {
                result = (Object)Activator.CreateInstance(type, true);
                result.name = Path.GetFileNameWithoutExtension(name);
            }
            else
            {
                string key = Find(name, type);
                if (key == null) return null;
                if (key.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
                {
                    GameObject go = Prefab.Parse(Encoding.UTF8.GetString(m_Files[key]()), m_Label + ":" + key);
                    result = typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
                }
                else result = new TextAsset(m_Files[key](), Path.GetFileNameWithoutExtension(key));
            }
            return m_Cache[cacheKey] = result;
        }

        internal Object[] LoadAll(Type type)
        {
            return m_Files.Keys.Select(k => Load(k, type == typeof(Object) || type == null ? (k.EndsWith(".prefab") ? typeof(GameObject) : typeof(TextAsset)) : type))
                .Where(o => o != null && (type == null || type.IsInstanceOfType(o))).ToArray();
        }
    }

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        AssetSource m_Source;

        internal static AssetBundle Open(string path, byte[] bytes)
        {
            string key = path == null ? null : Path.GetFullPath(path);
            AssetBundle already = s_Loaded.FirstOrDefault(b => b && b.m_Path == key && key != null);
            if (already != null) { Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
            AssetSource src;
            if (bytes != null) src = AssetSource.FromZip(bytes, path);
            else if (Directory.Exists(path)) src = AssetSource.FromFolder(path);
            else if (File.Exists(path)) src = AssetSource.FromZip(File.ReadAllBytes(path), path);
            else return null;
            var b = new AssetBundle { m_Source = src, m_Path = key, name = Path.GetFileName(path ?? "") };
            s_Loaded.Add(b);
            return b;
        }
        string m_Path;
        internal static void Reset() { s_Loaded.Clear(); }

        public static AssetBundle LoadFromFile(string path) { return Open(path, null); }
        /// <summary>
        /// The bundle is opened before this returns, so the request already holds it, unlike Unity,
        /// which loads it asynchronously.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(Open(path, null)); }
        public static AssetBundle LoadFromMemory(byte[] binary) { return Open(null, binary); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest(Open(null, binary)); }

        public bool Contains(string name) { return m_Source.Load(name, null) != null; }
        public string[] GetAllAssetNames() { return m_Source.Names.ToArray(); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public Object LoadAsset(string name, Type type) { return m_Source.Load(name, type); }
        /// <summary>
        /// Loads synchronously as well, so the request holds the asset at once, where Unity loads
        /// it in the background.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(new[] { LoadAsset(name, type) }); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public T[] LoadAllAssets<T>() where T : Object { return m_Source.LoadAll(typeof(T)).Cast<T>().ToArray(); }
        public Object[] LoadAllAssets() { return m_Source.LoadAll(null); }
        public Object[] LoadAllAssets(Type type) { return m_Source.LoadAll(type); }
        public AssetBundleRequest LoadAllAssetsAsync() { return new AssetBundleRequest(LoadAllAssets()); }
        public AssetBundleRequest LoadAllAssetsAsync(Type type) { return new AssetBundleRequest(LoadAllAssets(type)); }
        public AssetBundleRequest LoadAllAssetsAsync<T>() { return LoadAllAssetsAsync(typeof(T)); }
        /// <summary>
        /// The argument is ignored, so assets already loaded stay alive in the source's cache,
        /// whereas Unity with true destroys them.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { s_Loaded.Remove(this); m_Destroyed = true; }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (AssetBundle b in s_Loaded.ToArray()) b.Unload(unloadAllObjects); }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object[] m_All;
        internal AssetBundleRequest(Object[] all) { m_All = all.Where(o => o != null).ToArray(); }
        public Object asset { get { return m_All.FirstOrDefault(); } }
        public Object[] allAssets { get { return m_All; } }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle b) { assetBundle = b; }
        public AssetBundle assetBundle { get; private set; }
    }

    public static class Resources
    {
        static AssetSource s_Source;
        static AssetSource Source { get { return s_Source ?? (s_Source = AssetSource.FromFolder(Path.Combine(Application.dataPath, "Resources"))); } }
        internal static void Reset() { s_Source = null; }
        public static Object Load(string path) { return Source.Load(path, typeof(Object)); }
        public static Object Load(string path, Type type) { return Source.Load(path, type); }
        public static T Load<T>(string path) where T : Object { return Source.Load(path, typeof(T)) as T; }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(Load(path, type)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// Does nothing in this stub; Unity frees assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        /// <summary>
        /// Does nothing in this stub; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object a) { asset = a; }
        public Object asset { get; private set; }
    }
}
