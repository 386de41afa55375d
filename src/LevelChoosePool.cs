/*
 * Keeps a singleton pool of level rows loaded from a UI prefab, each wrapped in a
 * LevelChooseItemPre that records whether the row is free. CreatePool loads rows one at a time,
 * and each load callback starts the next load until the count runs out. GetItemFromPool hands out
 * the first free row. Recycle returns every row in use to the pool node, reset and hidden. Rows
 * whose objects were destroyed are dropped in Recycle, and the same number are loaded again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 这是用的节点
/// </summary>
public class LevelChooseItemPre
{
    private bool m_IsCached;
    public bool IsCached
    {
        get { return m_IsCached; }
        set { m_IsCached = value; }
    }

    private LevelChooseLine m_CacheObj;
    public LevelChooseLine CacheObj
    {
        get { return m_CacheObj; }
        set { m_CacheObj = value; }
    }

    /// <summary>
    /// Restores scale to one and depth to zero, hides the effects and deactivates the row, so a
    /// reused row starts from a neutral state.
    /// </summary>
    public void Reset()
    {
        if (m_CacheObj)
        {
            m_CacheObj.gameObject.transform.localScale = Vector3.one;
            var pos = m_CacheObj.gameObject.transform.localPosition;
            pos.z = 0;
            m_CacheObj.gameObject.transform.localPosition = pos;
            m_CacheObj.HideEffect();
            m_CacheObj.gameObject.SetActive(false);
        }
    }

    public void HideEffect()
    {
        if (m_CacheObj)
        {
            m_CacheObj.HideEffect();
        }
    }
}

public class LevelChoosePool : Singleton<LevelChoosePool>
{
    private bool m_IsCreated = false;

	private List<LevelChooseItemPre> m_ItemPool = new List<LevelChooseItemPre>();

    public void CreatePool(int size)
    {
        // A count of zero marks the pool as created, which is also how the chained loads end.
        if (0 == size)
        {
            m_IsCreated = true;
            return;
        }

		// Once the pool is created, further calls do nothing, which is why Recycle clears the flag
		// before refilling.
		if (m_IsCreated)
			return;
        ResourceManager.LoadUI("map/choose_level/Prefabs/Line", (obj) =>
            {
                if (obj != null)
                {
					obj.SetActive(false);
					LevelChooseItemPre itemPre = new LevelChooseItemPre();
					itemPre.IsCached = true;
					itemPre.CacheObj = obj.GetComponent<LevelChooseLine>();

                    //set the line to be the pool's child
                    obj.transform.SetParent(UIRoot.Instance.m_Pool.transform);

					itemPre.Reset();

					m_ItemPool.Add(itemPre);

                    // The next row loads only after this one arrives. For size 3, three rows load
                    // in turn and the call with 0 sets the flag. If a load returns null, the chain
                    // stops and the flag stays unset.
                    CreatePool(--size);
                }
            });
    }

	public LevelChooseLine GetItemFromPool()
    {
		LevelChooseLine lcl = null;
        for (int i = 0; i < m_ItemPool.Count; ++i)
        {
            if (m_ItemPool[i].IsCached)
            {
                // A free entry whose row was destroyed is skipped; null is returned when no usable
                // row is free.
                if (m_ItemPool[i].CacheObj)
                {
					m_ItemPool[i].IsCached = false;
					lcl = m_ItemPool[i].CacheObj;
					break;
                }
            }
        }
		return lcl;
    }
	
    public void Recycle()
    {
        int validCount = 0;
		for (int i = 0; i < m_ItemPool.Count; ++ i)
		{
			// Counts entries whose row was destroyed; they are removed below and replaced by that
			// many fresh loads.
			if (m_ItemPool[i].CacheObj == null)
			{
				++validCount;
				continue;
			}

			if (!m_ItemPool[i].IsCached)
			{
				m_ItemPool[i].IsCached = true;

				// Moves the row back under the pool node so it no longer hangs under the screen
				// that used it.
				m_ItemPool[i].CacheObj.gameObject.transform.SetParent(UIRoot.Instance.m_Pool.transform);

				m_ItemPool[i].Reset();
			}
		}

		m_ItemPool.RemoveAll((it) => {
			return it.CacheObj == null;
		});

		if (validCount > 0)
		{
			m_IsCreated = false;
			CreatePool(validCount);
		}
    }

	public void HideEffect()
	{
		for (int i = 0; i < m_ItemPool.Count; i++)
		{
			// Only rows currently handed out are touched, since free rows were already hidden by
			// Reset.
			if (!m_ItemPool[i].IsCached)
			{
				m_ItemPool[i].HideEffect();
			}
		}
	}
}
