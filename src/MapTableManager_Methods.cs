/*
 * Accessors for the methods rows, mirroring the other table partials: index lookups are
 * bounds-checked, and id or predicate searches return the first matching row or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MapTableManager
{
    public List<TableMethods> GetMethodsList()
    {
        return m_Methods;
    }
    public TableMethods GetMethodsByIndex(int idx)
    {
        if (m_Methods != null && m_Methods.Count > idx && idx >= 0)
        {
            return m_Methods[idx];
        }
        return null;
    }

    public TableMethods GetMethodsByID(int id)
    {
        TableMethods data = null;
        if (m_Methods != null)
        {
            data = m_Methods.Find((table) => { return table.id == id; });
        }
        return data;
    }
    /// <summary>
    /// When the list is loaded, a null condition reaches List.Find, which throws
    /// ArgumentNullException.
    /// </summary>
    public TableMethods GetMethods(Predicate<TableMethods> condition)
    {
        TableMethods data = null;
        if (m_Methods != null)
        {
            data = m_Methods.Find(condition);
        }
        return data;
    }
}
