/*
 * Treats a set of child stations as one station. Init uses the stored level, the upgrade table's
 * capacity and the cooker's unlock level to decide which child slots are usable, keeps those in
 * m_Contents and picks one background by level. IsTouched resolves a touch into m_CurrentContents,
 * and BeginCook then takes an entry from that list and passes the waiter to it, so a touch must
 * come before a cook. Execute, state flags and method queries go to the usable children only.
 * ResetAllState clears those children and runs Init again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 房间
/// </summary>
public class ContentGroup : Content
{
    /// <summary>
    /// Child slot objects. Slot i becomes usable only when i + 1 is within the capacity and the
    /// current level has reached the cooker's unlock level.
    /// </summary>
    public GameObject[] m_ContentGroups;
    public GameObject[] m_Backgrounds;
    /// <summary>
    /// Usable (unlocked) children, rebuilt by each Init. Every forwarding method iterates this
    /// list, so locked slots are never reached.
    /// </summary>
    private List<Content> m_Contents = new List<Content>();
    /// <summary>
    /// Children picked by IsTouched and waiting for BeginCook, SetClickCheck or RemoveClickCheck.
    /// ResetAllState clears it.
    /// </summary>
    private List<Content> m_CurrentContents = new List<Content>();

    override public bool IsSupperState {
        get
        {
            return base.IsSupperState;
        }
        // Setting the flag also copies it to each usable child. Locked slots are not in
        // m_Contents, so they keep their own value.
        set
        {
            base.IsSupperState = value;
            for (int i = 0; i < m_Contents.Count; i++)
            {
                m_Contents[i].IsSupperState = value;
            }
        }
    }

    override public bool IsContentGroup
    {
        get
        {
            return true;
        }
    }

    public override void Init(StorageMap storageMap, bool isGroupItem = false)
    {

        // With no saved data the room is level 1 with one usable slot, or four slots in the
        // editor. An upgrade row for this id and level replaces that capacity.
        int level = 1; int capacity = 1;
        if (LevelManager.Instance.IsEditor)
        {
            capacity = 4;
        }
        if (storageMap != null)
        {
            level = storageMap.GetContentLevel(id);
        }
        
        UpgradeTableData upgradeData = Singleton<MainDataManager>.Instance.GetUpgradeTableData(Singleton<MainDataManager>.Instance.CurrentMapId);
        if (upgradeData != null)
        {
            TableUpgrade data = upgradeData.GetLevelDataByTargetId(this.id, level, UpgradeType.Cook);
            if (data != null)
            {
                capacity = data.capacity;
            }
        }

        m_Contents.Clear();

        


        TableCooker cooker = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetCookerByID(id);
        // A missing cooker row gives unlock level 0, so in that case the level check never locks a
        // slot.
        int unlockLevel = cooker != null ? cooker.unlocklevelId : 0;
        int curLevel = LevelManager.m_LevelId;

        Area.RefreshSortedOrder();
        // The group stays locked unless the loop below makes at least one slot usable.
        this.IsLocked = true;
        for (int i = 0; i < m_ContentGroups.Length; i++)
        {
            GameObject go =  m_ContentGroups[i];
            // Example: capacity 2 with four slots unlocks slots 0 and 1 and locks slots 2 and 3.
            // Every slot is locked while the current level is below the unlock level.
            if(go != null)
            {
                //如果小于产能等级
                if(i + 1 > capacity || curLevel < unlockLevel)
                {
                    Content content = go.GetComponent<Content>();
                    if(content != null)
                    {
                        // A locked slot is shown with its lock overlay and no level visuals. A
                        // slot without a lock object is hidden instead.
                        if (content.locked != null)
                        {
                            go.SetActive(true);
                            content.locked.SetActive(true);
                            content.IsLocked = true;
                            for(int j = 0; j < content.contentLevels.Length;j ++)
                            {
                                content.contentLevels[j].SetActive(false);
                            }
                        }
                        else
                        {
                            go.SetActive(false);
                        }
                    }
                }
                else
                {
                    Content content = go.GetComponent<Content>();
                    if(content != null)
                    {
                        // Usable children share this group's area and sorting order and are
                        // initialized as group items before they join m_Contents.
                        content.Area = this.Area;
                        content.locked.SetActive(false);
                        content.IsLocked = false;
                        this.IsLocked = false;
                        content.groupOrder = this.SortedOrder;
                        content.Init(storageMap, true);
                        m_Contents.Add(content);
                    }
                }
            }
        }

        //设置背景
        int target = 0;
        // The last character of each background's name is parsed as a level, and a non-digit
        // parses to 0, so that background is never chosen. The highest index whose level is at
        // most the room level wins, otherwise index 0. Example: names ending in 1, 3 and 5 at
        // level 4 select index 1.
        for(int i = 0; i < m_Backgrounds.Length; i ++)
        {
            GameObject go = m_Backgrounds[i];
            if(go != null)
            {
                string goName = go.name;
                string lv = goName.Substring(goName.Length - 1, 1);
                int lvv = 0;
                int.TryParse(lv, out lvv);
                if(lvv != 0)
                {
                    if(level >= lvv)
                    {
                        target = i;
                    }
                }
            }
        }

        // Only the chosen background stays active. Null entries are skipped.
        for(int i = 0; i < m_Backgrounds.Length; i ++)
        {
            if(m_Backgrounds[i])
            {
                m_Backgrounds[i].SetActive(i == target);
            }
        }
    }

    public override int SortedOrder
    {
        set
        {
            // Shifts the SortingGroup's order by the change instead of overwriting it. Example:
            // going from 10 to 15 adds 5 to the group's current order. Requires a SortingGroup
            // component on this object.
            int offset = value - sortingOrder;
            sortingOrder = value;
            UnityEngine.Rendering.SortingGroup group = this.GetComponent<UnityEngine.Rendering.SortingGroup>();
            group.sortingOrder += offset;
        }

        get{return sortingOrder;}
    }

    public override void Execute(float dt)
    {
        // Only usable children are ticked, so locked slots never run.
        for (int i = 0; i < m_Contents.Count;i ++)
        {
            m_Contents[i].Execute(dt);
        }
    }

    public override bool BeginCook(Waiter executer)
    {
        bool flag = false;
        // Returns false when IsTouched has queued nothing. Otherwise one queued child takes the
        // cook, and its result is returned.
        if(m_CurrentContents != null && m_CurrentContents.Count > 0)
        {
            flag = m_CurrentContents.Dequeue().BeginCook(executer);
        }
        return flag;
    }

    public override bool IsTouched(Vector3 position)
    {
        // In play, a hit on a child queues that child. A hit only on the group's collider queues
        // the first child that is not already queued and whose CanStart is true. The editor only
        // reports a collider hit and queues nothing.
        if (LevelManager.Instance.IsEditor == false)
        {
            for (int i = 0; i < m_Contents.Count; i++)
            {
                if (m_Contents[i].IsTouched(position))
                {
                    m_CurrentContents.Add(m_Contents[i]);
                    return true;
                }
            }

            if (collider2d != null && collider2d.OverlapPoint(position))
            {
                for (int i = 0; i < m_Contents.Count; i++)
                {
                    if (m_CurrentContents.Contains(m_Contents[i]) == false && m_Contents[i].CanStart())
                    {
                        m_CurrentContents.Add(m_Contents[i]);
                        return true;
                    }
                }
            } 
        }
        else
        {
            if (collider2d != null)
            {
                return collider2d.OverlapPoint(position);
            }
        }

        return false;
    }

    public override Content GetUnlockedContent()
    {
        // Returns the first usable child in slot order, or null when none is usable.
        for (int i = 0; i < m_Contents.Count; i++)
        {
            if (m_Contents[i].IsLocked == false)
            {
                return m_Contents[i];
            }
        }
        return null;
    }

    public override List<Content> GetAllUnlockedContents()
    {
        List<Content> alls = new List<Content>();
        for (int i = 0; i < m_Contents.Count; i++)
        {
            if (m_Contents[i].IsLocked == false)
            {
                alls.Add(m_Contents[i]);
            }
        }
        return alls;
    }

    public override bool HaveMethods(int methodId)
    {
        // True when any usable child supports the given method.
        for (int i = 0; i < m_Contents.Count; i++)
        {
            if(m_Contents[i].IsLocked == false)
            {
                if (m_Contents[i].HaveMethods(methodId))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public override void SetClickCheck(Content content)
    {
        // Both click-check calls act on an entry of m_CurrentContents and do nothing while that
        // list is empty.
        if(m_CurrentContents.Count > 0)
        {
            m_CurrentContents.StackPeek().SetClickCheck(m_CurrentContents.StackPeek());
        }
    }

    public override void RemoveClickCheck()
    {
        if(m_CurrentContents.Count > 0)
        {
            m_CurrentContents.QueuePeek().RemoveClickCheck();
        }
    }

    public override bool HaveMethods()
    {
        return true;
    }

    public override void ResetAllState(StorageMap mapData)
    {
        List<Content> contentsToRemove = new List<Content>();
        // Clears the running method, click check and food counter of each usable child, then
        // empties the touch queue.
        for(int i = 0;i < m_Contents.Count; i++)
        {
            Content content = m_Contents[i];
            if(content.IsLocked == false)
            {
                if (content.currentMethod != null)
                {
                    content.currentMethod.Reset();

                    //非自动开始的方法会显示数量，需要清空
                    if (content.currentMethod.IsAutoStart() == false)
                    {
                        content.currentMethod = null;
                    }
                }
                content.RemoveClickCheck();
                content.HideFoodsNumber();
            }
        }
        m_CurrentContents.Clear();
        // Init runs after the clearing so m_Contents is rebuilt from the given storage data.
        Init(mapData, false);
    }
}
