/*
 * Controls one map's entrance, showing exactly one of three states: normal (with an earned/total
 * star count), faraway or locked. Start picks the state from ownership and from the stars earned
 * on the map named as this map's unlock requirement. It also toggles the VIP-specific objects
 * based on the VIP manager. A MapUnlockedEvent for this map switches a locked entrance to normal
 * with an unlock animation. A click opens a popup with the map table when the map is locked, or
 * the level chooser when it is normal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CK.Utility;

/// <summary>
/// 入口地图控制器
/// </summary>
public class MapEntrance : MonoBehaviour, IEventHandler<MapUnlockedEvent>
{
    public int m_MapId = 1;

    public GameObject m_NormalObject;
    public GameObject m_FarawayObject;
    public GameObject m_LockedObject;

    public GameObject m_VipObject;
    public GameObject m_VipExcludeObject;

    public Text m_StarText;

    private TableMap table;

    private void Start()
    {
        // Paired with the unsubscribe in OnDestroy so a destroyed entrance stops receiving unlock
        // events.
        EventManager.Instance.Subscribe<MapUnlockedEvent>(this);

        table = TableManager.GetMapByID(m_MapId);

        // Returns -1 when no unlock map is set, 0 with no table or no record for the required map,
        // and otherwise that map's star total.
        int unlockStars = GetUnlockStars();

        // All three states are cleared first so the branches below turn on just one of them.
        m_LockedObject.SetActive(false);
        m_FarawayObject.SetActive(false);
        m_NormalObject.SetActive(false);

        bool isVip = false;
        if (m_VipObject != null)
        {
            if (table != null)
            {
                isVip = Singleton<VipCustomerManager>.Instance.IsActive(m_MapId);
            }
            m_VipObject.SetActive(isVip);
        }

        if (m_VipExcludeObject != null)
        {
            m_VipExcludeObject.SetActive(!isVip);
        }
        
        StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(m_MapId);

        // An owned map is shown as normal whatever the star count.
        if (storageMap != null && storageMap.owned == 1)
        {
            ChangeNormal();
        }
        else if (unlockStars == 0)
        {
            m_FarawayObject.SetActive(true);
        }
        else if (unlockStars > 0)
        {
            if (unlockStars >= table.unlockStars && storageMap != null && storageMap.owned == 1)
            {
                ChangeNormal();
            }
            else
            {
                m_LockedObject.SetActive(true);
            }
        }
        else
        {
            // A negative value means no unlock map is set, so the map is shown as normal.
            ChangeNormal();
        }
    }

    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<MapUnlockedEvent>(this);
    }

    private void ChangeNormal()
    {
        m_NormalObject.SetActive(true);

        MapTableManager mapTable = Singleton<MainDataManager>.Instance.GetMapTableManByMapId(m_MapId);
        if (mapTable != null)
        {
            List<TableLevel> levelList = mapTable.GetLevelList();
            // The total allows three stars per level; for example, 20 levels give 60.
            int total = levelList.Count * 3;

            StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(m_MapId, true);
            int star = storageMap.GetTotalStar();

            m_StarText.text = string.Format("{0}/{1}", star, total);
        }
    }

    private int GetUnlockStars()
    {
        if (table == null)
            return 0;

        if (table.unlockMap > 0)
        {
            StorageMap storage = SingletonPersistent<StorageManager>.Instance.
                GetStorage().mapProxy.GetStorageMap(table.unlockMap);

            if (storage == null)
                return 0;

            return storage.GetTotalStar();
        }
        else
        {
            return -1;
        }
    }

    public void OnNotify(MapUnlockedEvent msg)
    {
        if (msg.mapId != m_MapId)
            return;
        
        // Only a currently locked entrance reacts; normal and faraway entrances ignore the event.
        if (m_LockedObject.activeSelf)
        {
            m_LockedObject.SetActive(false);
            ChangeNormal();
            var anim = m_NormalObject.GetComponent<Animator>();
            if (null != anim)
            {
                anim.SetTrigger("unlock");
                StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(m_MapId, true);
                // Ownership is stored here only when the normal object has an Animator to play the
                // unlock trigger.
                if (storageMap.owned <= 0)
                    storageMap.owned = 1;
            }
        }
    }

    public void OnMapClicked()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false, false, null, 0, true);
        // Faraway entrances only play the click sound.
        if (m_LockedObject.activeSelf)
            Singleton<UIManager>.Instance.OpenPopWindow("Island/Prefabs/Buy_restaurant", null, table, null);
        else if (m_NormalObject.activeSelf)
            OpenMap();

    }

    private void OpenMap()
    {
        MapTableManager _mapTableMan = Singleton<MainDataManager>.Instance.GetMapTableManByMapId(m_MapId);
        if (_mapTableMan == null)
            return;
        Singleton<MainDataManager>.Instance.CurrentMapTableMan = _mapTableMan;
        Singleton<MainDataManager>.Instance.CurrentMap = TableManager.GetMapByID(m_MapId);

        // 保证ui的唯一性,防止点击过快,快速打开多个choose_level
        if (!Singleton<UIManager>.Instance.IsPopWindowOpening("map/choose_level/Prefabs/choose_level"))
        {
            Singleton<UIManager>.Instance.OpenPopWindow("map/choose_level/Prefabs/choose_level", null, null);

            StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(m_MapId, true);
            // Opening the chooser marks the map as owned, so the next Start shows it as normal.
            if (storageMap.owned <= 0)
                storageMap.owned = 1;
        }
    }
}
