using System.Collections.Generic;
using UnityEngine;

// The VIP customer: when the login config opens it and the player has passed Globals.vipcUnlock, one level near
// the player's progress gets a VIP customer, and serving it gives a reward pack. Each day allows
// Globals.vipcAmount VIPs (counted in storage.vipc). The level is drawn from the newest level of the player's
// newest map and the vipcLevelRange - 1 levels before it. MapId is -1 while there is no VIP.
public class VipCustomerManager : Singleton<VipCustomerManager>
{
    private int m_MapId = -1;
    private int m_LevelId = -1;

    public bool IsOpen { get; set; }

    public int MapId
    {
        get { return m_MapId; }
    }

    public void RandomMapLevel()
    {
        m_MapId = -1;
        m_LevelId = -1;

        TableGlobals globals = Singleton<Globals>.Instance.V;
        StorageVipCustomer vipc = SingletonPersistent<StorageManager>.Instance.GetStorage().vipc;
        long now = Utils.TotalSeconds();
        if (!Utils.IsSameDay(vipc.dt, now))
        {
            vipc.dt = now;
            vipc.num = 0;
        }
        if (!IsOpen || globals == null || vipc.num >= globals.vipcAmount
            || globals.vipcUnlock == null || !Utils.IsPassLevel(globals.vipcUnlock.mapId, globals.vipcUnlock.levelId, false))
        {
            return;
        }

        int mapId = Utils.GetHighestLevelId() / 100;
        MapTableManager mapTableMan = Singleton<MainDataManager>.Instance.GetMapTableManByMapId(mapId);
        StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapId);
        if (mapTableMan == null || storageMap == null)
        {
            return;
        }
        List<TableLevel> levels = mapTableMan.GetLevelList();
        int newestId = storageMap.GetNewestLevel(true);
        int newest = levels.FindIndex(item => item.id == newestId);
        if (newest < 0)
        {
            return;
        }
        int first = Mathf.Max(0, newest - Mathf.Max(1, globals.vipcLevelRange) + 1);
        m_MapId = mapId;
        m_LevelId = levels[Random.Range(first, newest + 1)].id;
        Debug.LogFormat("VIP customer at level {0}-{1}", m_MapId, Utils.GetLevelDisplay(m_LevelId));
    }

    public bool IsActive(int mapId)
    {
        return IsOpen && m_MapId != -1 && m_MapId == mapId;
    }

    public bool IsActive(int mapId, int levelId)
    {
        return IsActive(mapId) && m_LevelId == levelId;
    }

    // The VIP has been served: it counts toward today's amount and the next one is drawn.
    public void MarkUsed()
    {
        StorageVipCustomer vipc = SingletonPersistent<StorageManager>.Instance.GetStorage().vipc;
        vipc.num += 1;
        vipc.dt = Utils.TotalSeconds();
        RandomMapLevel();
    }
}
