/*
 * One pooled row of level items that gives bounds-checked access to an item and forwards sorting
 * order and effect hiding to each assigned item, skipping empty slots.
 */
using UnityEngine;

public class LevelChooseLine : MonoBehaviour
{
    public LevelChooseItem[] m_Items;

    public LevelChooseItem GetItem(int idx)
    {
        // Returns null for a missing array or an index outside 0 to Length-1, so callers can probe
        // past the end of the row.
        if (null == m_Items || idx < 0 || idx >= m_Items.Length)
            return null;
        return m_Items[idx];
    }

    public int ItemMaxCount
    {
        get { return null == m_Items ? 0 : m_Items.Length; }
    }

    /// <summary>
    /// 设置整个节点的层级
    /// </summary>
    /// <param name="order"></param>
    public void SetSortingOrder(int order)
    {
        for (int i = 0; i < m_Items.Length; i++)
        {
            if (m_Items[i])
            {
                m_Items[i].SetSortingOrder(order);
            }
            
        }
    }

    public void HideEffect()
    {
        for (int i = 0; i < m_Items.Length; i++)
        {
            if (m_Items[i])
            {
                m_Items[i].HideEffect();
            }
        }
    }
}
