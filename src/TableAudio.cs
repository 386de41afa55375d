/*
 * Row type for the audio table, mapping an id to an audio key, a name and a playback group. Three
 * loaders read it as a JSON list, trying the ABTestSuffix variant of "audio" before the plain
 * name, and return null after logging when nothing is found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableAudio
{
    private const string TAB_FILE = "audio";

    public int id;
    public string notes;          //备注
    public string audioKey;          // 音乐音效的key
    public string name;          // 音乐音效的名称
    public string group;        // 决定该音效属于哪个音乐播音器, 分组播放

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableAudio> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // Example: suffix "_v2" looks for "audio_v2" and uses "audio" if the bundle lacks it.
        string assetName = TableAudio.GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(assetName))
        {
            assetName = TableAudio.GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableAudio>(textAsset.text);
    }

    public static List<TableAudio> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string realFile = TableAudio.GetInstanceFile() + ABTestSuffix;

        // A null result here only means the suffixed asset is absent; the plain name gets a second
        // try before the loader fails.
        TextAsset txt = Resources.Load(filePath + realFile, typeof(TextAsset)) as TextAsset;
        if (txt == null)
        {
            realFile = TableAudio.GetInstanceFile();

            txt = Resources.Load(filePath + realFile, typeof(TextAsset)) as TextAsset;
            if (txt == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableAudio>(txt.text);
    }

    public static List<TableAudio> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string assetName = TableAudio.GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(assetName))
        {
            assetName = TableAudio.GetInstanceFile();
            
            if (!assets.ContainsKey(assetName))
            {
                Debug.LogError("TextAsset Error:" + assetName);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableAudio>(assets[assetName]);
    }
}
