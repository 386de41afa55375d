/*
 * Exposes the level rows: GetLevelList hands back the stored list reference itself, so changes
 * made through it are seen by every later lookup here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MapTableManager
{
    public List<TableLevel> GetLevelList()
    {
        return m_Level;
    }
    /// <summary>
    /// Index -1 or Count both fall through to null rather than throwing.
    /// </summary>
    public TableLevel GetLevelByIndex(int idx)
    {
        if (m_Level != null && m_Level.Count > idx && idx >= 0)
        {
            return m_Level[idx];
        }
        return null;
    }

    public TableLevel GetLevelByID(int id)
    {
        TableLevel data = null;
        if (m_Level != null)
        {
            data = m_Level.Find((table) => { return table.id == id; });
        }
        return data;
    }
    public TableLevel GetLevel(Predicate<TableLevel> condition)
    {
        TableLevel data = null;
        if (m_Level != null)
        {
            data = m_Level.Find(condition);
        }
        return data;
    }
}
