// Stand-in for WWW, WWWForm and UnityEngine.Networking.UnityWebRequest. Plain paths and file:// URLs are
// read from disk (a bundle folder reads as a zip of that folder); http(s) URLs go over real HTTP, at once,
// unless Application.internetReachability says no network. GAME_URL_MAP ("from=to;from=to") points server
// base URLs at the game-server stand-in on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal static class Net
    {
        static readonly HttpClient s_Client = new HttpClient();

        internal static string Map(string url)
        {
            string map = Environment.GetEnvironmentVariable("GAME_URL_MAP");
            if (!string.IsNullOrEmpty(map))
                foreach (string pair in map.Split(';'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0 && url.StartsWith(pair.Substring(0, eq))) return pair.Substring(eq + 1) + url.Substring(eq);
                }
            return url;
        }

        internal static bool IsHttp(string url) { return url.StartsWith("http://") || url.StartsWith("https://"); }
        internal static string LocalPath(string url) { return url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url; }

        internal static byte[] ReadLocal(string path)
        {
            if (Directory.Exists(path))
            {
                var ms = new MemoryStream();
                using (var z = new ZipArchive(ms, ZipArchiveMode.Create, true))
                    foreach (string f in Directory.GetFiles(path, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                        z.CreateEntryFromFile(f, Path.GetRelativePath(path, f).Replace('\\', '/'));
                return ms.ToArray();
            }
            return File.ReadAllBytes(path);
        }

        // Fetches a URL; returns (status, body, error).
        internal static (long code, byte[] body, string error, Dictionary<string, string> headers) Fetch(string url, string method, byte[] body, Dictionary<string, string> headers, int timeout)
        {
            var hdrs = new Dictionary<string, string>();
            if (!IsHttp(url))
            {
                string path = LocalPath(url);
                if (!File.Exists(path) && !Directory.Exists(path)) return (0, new byte[0], "Cannot open file " + path, hdrs);
                return (200, ReadLocal(path), null, hdrs);
            }
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return (0, new byte[0], "Cannot resolve destination host", hdrs);
            try
            {
                var req = new HttpRequestMessage(new HttpMethod(method), Map(url));
                if (body != null) req.Content = new ByteArrayContent(body);
                if (headers != null)
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                // A timeout of zero or less becomes 30 seconds here, whereas in Unity a
                // UnityWebRequest timeout of 0 means no time limit.
                using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30)))
                {
                    HttpResponseMessage resp = s_Client.SendAsync(req, cts.Token).GetAwaiter().GetResult();
                    byte[] data = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers)) hdrs[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    int code = (int)resp.StatusCode;
                    return (code, data, code >= 400 ? "HTTP/1.1 " + code + " " + resp.ReasonPhrase : null, hdrs);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
                return (0, new byte[0], e is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host", hdrs);
            }
        }
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string mime)> m_Fields = new List<(string, byte[], string, string)>();
        readonly string m_Boundary = "----form" + Guid.NewGuid().ToString("N");
        bool m_Binary;
        public void AddField(string fieldName, string value) { m_Fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_Binary = true;
            m_Fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", m_Binary ? "multipart/form-data; boundary=" + m_Boundary : "application/x-www-form-urlencoded" } }; }
        }
        public byte[] data
        {
            get
            {
                if (!m_Binary)
                    return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)))));
                var ms = new MemoryStream();
                foreach (var f in m_Fields)
                {
                    string head = "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime : "") + "\r\n\r\n";
                    ms.Write(Encoding.UTF8.GetBytes(head)); ms.Write(f.data); ms.Write(Encoding.UTF8.GetBytes("\r\n"));
                }
                ms.Write(Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n"));
                return ms.ToArray();
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Url;
        readonly (long code, byte[] body, string error, Dictionary<string, string> headers) m_Result;
        AssetBundle m_Bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            // The request runs to the end, blocking, inside the constructor, so isDone, progress
            // and keepWaiting below can return fixed finished values; Unity's WWW downloads in the
            // background, and a coroutine that yields it waits until the download ends.
            m_Result = Net.Fetch(url, postData == null ? "GET" : "POST", postData, headers, 30);
        }
        public override bool keepWaiting { get { return false; } }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string url { get { return m_Url; } }
        public string error { get { return m_Result.error; } }
        public byte[] bytes { get { return m_Result.body; } }
        public string text { get { return Encoding.UTF8.GetString(m_Result.body); } }
        public Dictionary<string, string> responseHeaders { get { return m_Result.headers; } }
        public Texture2D texture { get { return new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(m_Url) }; } }
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && m_Result.error == null)
                    m_Bundle = Net.IsHttp(m_Url) ? AssetBundle.Open(m_Url, m_Result.body) : AssetBundle.Open(Net.LocalPath(m_Url), null);
                return m_Bundle;
            }
        }
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable { internal byte[] m_Data; public byte[] data { get { return m_Data; } } public string contentType { get; set; } public void Dispose() { } }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { m_Data = data; } }
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data = new byte[0];
        public byte[] data { get { return m_Data; } }
        public string text { get { return Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE", kHttpVerbHEAD = "HEAD";
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public ulong downloadedBytes { get { return (ulong)(downloadHandler?.data.Length ?? 0); } }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }
        public string GetResponseHeader(string name) { return m_ResponseHeaders.TryGetValue(name.ToUpperInvariant(), out string v) ? v : null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Sends the request and waits for the whole response before returning, so the request
            // is already done when the operation comes back; in Unity, SendWebRequest returns at
            // once and isDone stays false until the transfer finishes.
            var r = Net.Fetch(url, method, uploadHandler?.data, m_Headers, timeout);
            responseCode = r.code;
            error = r.error;
            isNetworkError = r.code == 0;
            isHttpError = r.code >= 400;
            m_ResponseHeaders = r.headers;
            if (downloadHandler != null) { downloadHandler.m_Data = r.body; downloadHandler.isDone = true; }
            isDone = true;
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }
        /// <summary>
        /// Does nothing here, whereas Unity's Abort stops a request in progress; in this stub, a
        /// request that has been sent has always already finished.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data));
            foreach (var h in form.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }
        public static UnityWebRequest Post(string uri, string postData)
        {
            // postData goes out as its raw UTF-8 bytes, whereas Unity's
            // UnityWebRequest.Post(string, string) URL-escapes the string before encoding it.
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData)));
            r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return r;
        }
    }
}
