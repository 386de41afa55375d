using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Reads text files under StreamingAssets, given as name -> path relative to it, one after another,
// and hands on the texts by name. A file that cannot be read is left out.
public class StreamingAssetLoader : MonoBehaviour
{
    public void LoadText(Dictionary<string, string> urls, Action<Dictionary<string, string>> onLoaded)
    {
        StartCoroutine(DoLoadText(urls, onLoaded));
    }

    private IEnumerator DoLoadText(Dictionary<string, string> urls, Action<Dictionary<string, string>> onLoaded)
    {
        Dictionary<string, string> texts = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> item in urls)
        {
            string path = Path.Combine(Application.streamingAssetsPath, item.Value);
            WWW www = new WWW(path.Contains("://") ? path : "file://" + path);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                texts[item.Key] = www.text;
            }
            else
            {
                Debug.LogWarning("StreamingAssetLoader: " + www.error + ", path = " + path);
            }
        }
        if (onLoaded != null)
        {
            onLoaded(texts);
        }
    }
}
