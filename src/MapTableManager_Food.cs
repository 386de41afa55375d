/*
 * Gives callers the food rows loaded by the factories, by position, by id or by any predicate,
 * returning null instead of throwing when the list is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MapTableManager
{
    public List<TableFood> GetFoodList()
    {
        return m_Food;
    }
    public TableFood GetFoodByIndex(int idx)
    {
        if (m_Food != null && m_Food.Count > idx && idx >= 0)
        {
            return m_Food[idx];
        }
        return null;
    }

    public TableFood GetFoodByID(int id)
    {
        TableFood data = null;
        if (m_Food != null)
        {
            // Linear scan; with duplicate ids the earliest row wins.
            data = m_Food.Find((table) => { return table.id == id; });
        }
        return data;
    }
    public TableFood GetFood(Predicate<TableFood> condition)
    {
        TableFood data = null;
        if (m_Food != null)
        {
            data = m_Food.Find(condition);
        }
        return data;
    }
}
