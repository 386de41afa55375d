using System;
using System.Collections.Generic;

// The query parameters of the URL that opened the app, e.g. "slots3://open?rk=KEY".
public class SchemeParams : Singleton<SchemeParams>
{
    private Dictionary<string, string> m_Params = new Dictionary<string, string>();

    public void Parse(string url)
    {
        m_Params.Clear();
        Append(url);
    }

    public void Append(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        int start = url.IndexOf('?');
        string query = start >= 0 ? url.Substring(start + 1) : url;
        foreach (string pair in query.Split('&'))
        {
            int split = pair.IndexOf('=');
            if (split > 0)
            {
                m_Params[Uri.UnescapeDataString(pair.Substring(0, split))] = Uri.UnescapeDataString(pair.Substring(split + 1));
            }
        }
    }

    // Takes the value out, so that it is handled once.
    public string Exchange(string key, string defaultValue)
    {
        string value;
        if (!m_Params.TryGetValue(key, out value))
        {
            return defaultValue;
        }
        m_Params.Remove(key);
        return value;
    }
}
