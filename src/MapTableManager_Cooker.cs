/*
 * Accessors over the loaded cooker rows: the live list itself, an index lookup that yields null
 * outside 0..Count-1 or when nothing loaded, and first-match searches by id or predicate that
 * yield null when no row matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MapTableManager
{
    public List<TableCooker> GetCookerList()
    {
        return m_Cooker;
    }
    public TableCooker GetCookerByIndex(int idx)
    {
        if (m_Cooker != null && m_Cooker.Count > idx && idx >= 0)
        {
            return m_Cooker[idx];
        }
        return null;
    }

    public TableCooker GetCookerByID(int id)
    {
        TableCooker data = null;
        if (m_Cooker != null)
        {
            data = m_Cooker.Find((table) => { return table.id == id; });
        }
        return data;
    }
    public TableCooker GetCooker(Predicate<TableCooker> condition)
    {
        TableCooker data = null;
        if (m_Cooker != null)
        {
            data = m_Cooker.Find(condition);
        }
        return data;
    }
}
