/*
 * Serializable map and level pair that formats as "map-level" and parses back from a
 * dash-separated string.
 */
using System;
using UnityEngine;

[Serializable]
public class MapLevel
{
    public int mapId;
    public int levelId;

    public override string ToString()
    {
        return String.Format("{0}-{1}", this.mapId, Utils.GetLevelDisplay(this.levelId));
    }

    public static MapLevel Parse(string txt)
    {
        // Parse never returns null: null or empty text, or text without a dash, yields a MapLevel
        // with both ids 0.
        MapLevel mapLevel = new MapLevel();
        if (!string.IsNullOrEmpty(txt))
        {
            // Only the first two parts are read, so "3-12" gives mapId 3 and levelId 12 and
            // "3-12-7" ignores the 7; a part that fails TryParse leaves that id at 0.
            var array = txt.Split('-');
            if (array != null && array.Length > 1)
            {
                int.TryParse(array[0], out mapLevel.mapId);
                int.TryParse(array[1], out mapLevel.levelId);
            }
        }
        return mapLevel;
    }
}
