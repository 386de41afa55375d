/*
 * Fills the achievements panel's recycled scroll list. The shown achievements are split into those
 * still in progress, kept in table order, and fully finished ones appended after them. Rows are
 * built on demand by OnGetItemByIndex, which hands each table entry to AchievementItem.SetData.
 * After filling, the list scrolls to the first achievement with a reward ready to collect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;


public class Achievements : MonoBehaviour
{
    public LoopListView2 m_ScrollView;

    bool m_IsInit = false;
    List<TableAchievement> m_AchieveList = new List<TableAchievement>();

    public void Show()
    {
        SetData();
    }

    /// <summary>
    /// Entries with canShow at or below 0 are hidden; limit -1 means no restriction, otherwise
    /// TaskManager decides using the entry's map, level and limit.
    /// </summary>
    List<TableAchievement> GetValidAchievementList()
    {
        List<TableAchievement> tables = TableManager.GetAchievementList();
        List<TableAchievement> toShowList = new List<TableAchievement>();

        foreach (var item in tables)
        {
            if (item.canShow <= 0)
            {
                continue;
            }

            if (item.limit != -1)
            {
                if (TaskManager.Instance.IsVaild(item.limitInfo.mapId, item.limitInfo.levelId, item.limit))
                {
                    toShowList.Add(item);
                }
            }
            else
            {
                toShowList.Add(item);
            }
        }
        return toShowList;
    }

    void SetData()
    {
        m_AchieveList.Clear();     
        List<TableAchievement> tables = GetValidAchievementList();
        List<TableAchievement> achieveFinished = new List<TableAchievement>();// add all finished to the end
        int scrollIndex = -1;
        int jumpId = 0;
        StorageAchieve achieve = StorageManager.Instance.GetStorage().achieve;
        for(int i =0; i < tables.Count; ++ i)
        {
            // Entries without saved progress count as in progress.
            StorageAchieveItem storageItem = Utils.ArrayFind(achieve.steps, (obj) => { return obj.id == tables[i].id; });

            if (storageItem != null)
            {
                int currentStep = storageItem.step;
                int v = storageItem.v;
                if (currentStep >= tables[i].targets.Length)
                {
                    // The clamp only keeps the index valid; the collect check below uses the raw
                    // step, so finished entries never become the jump target.
                    currentStep = tables[i].targets.Length - 1;
                    achieveFinished.Add(tables[i]);                    
                }
                else
                {
                    m_AchieveList.Add(tables[i]);
                }

                int minValue = Mathf.Min(v, tables[i].targets[currentStep]);
                int maxValue = tables[i].targets[currentStep];
                bool canCollect = (v >= maxValue && storageItem.step < tables[i].targets.Length);
                // jumpId 0 stands for none found, so only the first collectable entry in table
                // order is kept.
                if (canCollect && jumpId == 0)
                {
                    jumpId = tables[i].id;
                }
            }
            else
            {
                m_AchieveList.Add(tables[i]);
            }            
        }

        m_AchieveList.AddRange(achieveFinished);

        // The first call registers the row callback; later calls only reset the count and redraw
        // visible rows.
        if (!m_IsInit)
        {
            m_IsInit = true;
            m_ScrollView.InitListView(m_AchieveList.Count, OnGetItemByIndex);
        }
        else
        {
            m_ScrollView.SetListItemCount(m_AchieveList.Count, false);
            m_ScrollView.RefreshAllShownItem();
        }       

        if(jumpId != 0)
        {
            scrollIndex = m_AchieveList.FindIndex((obj) => { return obj.id == jumpId; });
            // Falls back to the top if the id is not found in the list.
            m_ScrollView.MovePanelToItemIndex(scrollIndex >= 0 ? scrollIndex : 0, 0f);
        }
    }

    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }
        // Rows may be reused, so SetData runs on every fetch to show the current entry.
        LoopListViewItem2 item = listView.NewListViewItem("items1"); 
        AchievementItem script = item.GetComponent<AchievementItem>();
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
        }
        script.SetData(m_AchieveList[index]);

        Debug.LogFormat("Achievements : refresh {0}", index);
        return item;
    }
}
