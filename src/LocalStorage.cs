/*
 * Static wrapper over Unity PlayerPrefs with two key spaces. The Global methods pass keys straight
 * through, while the others first run the key through GetKey, which adds a fixed prefix. Writes
 * stay in PlayerPrefs memory until Save flushes them to storage.
 */
using UnityEngine;

public class LocalStorage
{
    /// SDK
    private static string GetKey(string key)
    {
        // The prefix is constant, so for example "music" becomes "uidUID_music"; a global key
        // spelled that way addresses the same entry.
        return string.Format("uid{0}_{1}", "UID", key);
    }

    public static void SetInt(string key, int v)
    {
        SetGlobalInt(GetKey(key), v);
    }

    public static void SetString(string key, string v)
    {
        SetGlobalString(GetKey(key), v);
    }

    public static void SetFloat(string key, float v)
    {
        SetGlobalFloat(GetKey(key), v);
    }

    public static int GetInt(string key)
    {
        // Without a default, a missing key reads as 0, as with PlayerPrefs.
        return GetGlobalInt(GetKey(key));
    }

    public static int GetInt(string key, int defaultValue)
    {
        return GetGlobalInt(GetKey(key), defaultValue);
    }

    public static string GetString(string key)
    {
        // A missing key reads as an empty string.
        return GetGlobalString(GetKey(key));
    }

    public static string GetString(string key, string defaultValue)
    {
        return GetGlobalString(GetKey(key), defaultValue);
    }

    public static float GetFloat(string key)
    {
        // A missing key reads as 0f.
        return GetGlobalFloat(GetKey(key));
    }

    public static float GetFloat(string key, float defaultValue)
    {
        return GetGlobalFloat(GetKey(key), defaultValue);
    }

    public static bool HasKey(string key)
    {
        // The check is made against the prefixed key, so an unprefixed global entry with the same
        // name is not found.
        return HasGlobalKey(GetKey(key));
    }

    public static void DeleteKey(string key)
    {
        DeleteGlobalKey(GetKey(key));
    }

    /// 全域
    public static void SetGlobalInt(string key, int v)
    {
        PlayerPrefs.SetInt(key, v);
    }

    public static void SetGlobalString(string key, string v)
    {
        PlayerPrefs.SetString(key, v);
    }

    public static void SetGlobalFloat(string key, float v)
    {
        PlayerPrefs.SetFloat(key, v);
    }

    public static void Save()
    {
        Debug.Log("PlayerPrefs Save.");
        PlayerPrefs.Save();
    }

    public static int GetGlobalInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static int GetGlobalInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static string GetGlobalString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static string GetGlobalString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static float GetGlobalFloat(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }

    public static float GetGlobalFloat(string key, float defaultValue)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static bool HasGlobalKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteGlobalKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void DeleteGlobalAll()
    {
        // This clears every PlayerPrefs entry, prefixed or not.
        PlayerPrefs.DeleteAll();
    }
}
