/*
 * Accessors for the upgrade rows held by MapTableManager, returning the list, a row by position,
 * or the first row matching an id or predicate, with null for a missing list or no match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MapTableManager
{
    public List<TableUpgrade> GetUpgradeList()
    {
        return m_Upgrade;
    }
    public TableUpgrade GetUpgradeByIndex(int idx)
    {
        if (m_Upgrade != null && m_Upgrade.Count > idx && idx >= 0)
        {
            return m_Upgrade[idx];
        }
        return null;
    }

    public TableUpgrade GetUpgradeByID(int id)
    {
        TableUpgrade data = null;
        if (m_Upgrade != null)
        {
            // Matches the row id, not itemId.
            data = m_Upgrade.Find((table) => { return table.id == id; });
        }
        return data;
    }
    public TableUpgrade GetUpgrade(Predicate<TableUpgrade> condition)
    {
        TableUpgrade data = null;
        if (m_Upgrade != null)
        {
            data = m_Upgrade.Find(condition);
        }
        return data;
    }
}
