/*
 * LoadAsync opens a WWW on either the cache file or the URL and queues the request; Update
 * finishes each request whose WWW is done, in list order. Finishing writes a fresh download to the
 * cache, turns the bytes into a sprite and calls back with the request's tag. A failed load still
 * calls back, with a null sprite. The cache file is named by the hex MD5 of the URL, so one URL
 * always has one file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// Loads images from URLs into sprites, keeping the files under persistentDataPath/wwwcache.
// GameManager pumps Update every frame.
public class WWWCache : Singleton<WWWCache>
{
    private class Request
    {
        public string url;
        public string tag;
        public Action<string, Sprite> onLoaded;
        public bool useCache;
        public string cachePath;
        public bool fromCache;
        public WWW www;
    }

    private List<Request> m_Requests = new List<Request>();

    // With useCache, a cached file younger than expireHours (any age when 0) is used instead of the URL.
    public void LoadAsync(string url, string tag, Action<string, Sprite> onLoaded, bool useCache, float expireHours = 0f)
    {
        Request request = new Request();
        request.url = url;
        request.tag = tag;
        request.onLoaded = onLoaded;
        request.useCache = useCache;
        request.cachePath = GetCachePath(url);
        // With expireHours 6, a file written 7 hours ago is not used, and the URL is loaded again.
        request.fromCache = useCache && File.Exists(request.cachePath)
            && (expireHours <= 0 || (DateTime.Now - File.GetLastWriteTime(request.cachePath)).TotalHours < expireHours);
        request.www = new WWW(request.fromCache ? "file://" + request.cachePath : url);
        m_Requests.Add(request);
    }

    public void Update()
    {
        // i advances only past requests still loading; RemoveAt shifts the next one into place, so
        // that one is checked without incrementing.
        for (int i = 0; i < m_Requests.Count; )
        {
            Request request = m_Requests[i];
            if (!request.www.isDone)
            {
                i++;
                continue;
            }
            m_Requests.RemoveAt(i);
            OnLoaded(request);
        }
    }

    private void OnLoaded(Request request)
    {
        Sprite sprite = null;
        byte[] bytes = string.IsNullOrEmpty(request.www.error) ? request.www.bytes : null;
        if (bytes != null && bytes.Length > 0)
        {
            // Only network results are written, so loading from the cache never refreshes the
            // file's age.
            if (request.useCache && !request.fromCache)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(request.cachePath));
                File.WriteAllBytes(request.cachePath, bytes);
            }
            // LoadImage replaces the 2x2 size with the image's own size; the sprite covers the
            // whole texture, with its pivot at the centre.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            Debug.LogWarningFormat("WWWCache: failed to load {0}: {1}", request.url, request.www.error);
        }
        request.www.Dispose();
        if (request.onLoaded != null)
        {
            request.onLoaded(request.tag, sprite);
        }
    }

    private static string GetCachePath(string url)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(url));
            return Path.Combine(Path.Combine(Application.persistentDataPath, "wwwcache"), BitConverter.ToString(hash).Replace("-", string.Empty));
        }
    }
}
