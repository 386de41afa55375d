using System;
using System.Collections.Generic;
using UnityEngine;

// A table file is a JSON array of rows; JsonUtility reads it wrapped as a field of an object.
public static class JsonHelper
{
    [Serializable]
    private class Rows<T>
    {
        public List<T> rows;
    }

    public static List<T> FromListJson<T>(string json)
    {
        Rows<T> wrapper = JsonUtility.FromJson<Rows<T>>("{\"rows\":" + json + "}");
        return wrapper != null && wrapper.rows != null ? wrapper.rows : new List<T>();
    }
}
