/*
 * Lookups into the timeline rows. Each timeline row carries its own list of timed items, and these
 * methods only locate the row, by index, id or predicate, returning null when absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MapTableManager
{
    public List<TableTimeline> GetTimelineList()
    {
        return m_Timeline;
    }
    public TableTimeline GetTimelineByIndex(int idx)
    {
        if (m_Timeline != null && m_Timeline.Count > idx && idx >= 0)
        {
            return m_Timeline[idx];
        }
        return null;
    }

    public TableTimeline GetTimelineByID(int id)
    {
        TableTimeline data = null;
        if (m_Timeline != null)
        {
            // Matches on the row id, not on anything inside its items.
            data = m_Timeline.Find((table) => { return table.id == id; });
        }
        return data;
    }
    public TableTimeline GetTimeline(Predicate<TableTimeline> condition)
    {
        TableTimeline data = null;
        if (m_Timeline != null)
        {
            data = m_Timeline.Find(condition);
        }
        return data;
    }
}
