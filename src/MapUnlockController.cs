/*
 * Popup that explains how to unlock the map passed in as a TableMap. It shows the map's name and
 * icon, the stars earned on the required map against the needed count, and which map to visit. The
 * button text depends on whether that count meets the requirement. When the player closes through
 * the button, OnHideBack either raises MapUnlockedEvent for this map or opens the level chooser on
 * the required map.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class MapUnlockController : UIPopWindow
{
    public SpriteAtlas m_IconAtlas;
    public Text m_TitleText;
    public Text m_StarText;
    public Text m_MapText;
    public Text m_ButtonText;
    public Image m_IconImage;

    private TableMap table;
    private bool isPlayerOperation;
    private bool isLocked = true;

    protected override void OnOpened(object arg)
    {
        table = arg as TableMap;
        SetData();
    }

    private void SetData()
    {
        m_TitleText.text = Singleton<LanguageManager>.Instance.GetStringByKey(table.name);
        string desc = Singleton<LanguageManager>.Instance.GetStringByKey(table.desc);
        if (null != m_IconAtlas)
        {
            m_IconImage.sprite = m_IconAtlas.GetSprite(table.unlockImage);
        }

        StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(table.unlockMap);
        // A missing record counts as zero stars; for example, 12 stars against unlockStars 15
        // stays locked, while 15 unlocks.
        int star = null != storageMap ? storageMap.GetTotalStar() : 0;
        isLocked = star < table.unlockStars;

        m_StarText.text = string.Format("{0}: {1}/{2}", Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_mapunlock_youhave), star, table.unlockStars);

        TableMap unlockMap = TableManager.GetMapByID(table.unlockMap);
        // When the required map has no table entry, the hint text is hidden instead of filled in.
        if (null != unlockMap && null != m_MapText)
        {
            m_MapText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_mapunlock_findmap), Singleton<LanguageManager>.Instance.GetStringByKey(unlockMap.name));
        }
        else if (null != m_MapText)
        {
            m_MapText.gameObject.SetActive(false);
        }

        if (isLocked)
        {
            m_ButtonText.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_mapunlock_find);
        }
        else
        {
            m_ButtonText.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.common_open);
        }
    }

    public void FindMoreStars()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false, false, null, 0, true);
        // Marks a close made by the button, so OnHideBack acts only for this path and not for
        // other closes.
        isPlayerOperation = true;
        Close();
    }

    public override void OnHideBack()
    {
        base.OnHideBack();
        if (isPlayerOperation)
        {
            if (!isLocked)
            {
                // The unlock is announced after the popup hides, and the matching MapEntrance
                // switches to normal; the early return skips opening the chooser.
                EventManager.Instance.Trigger<MapUnlockedEvent>().Data(table.id).TriggerInMainThread();
                return;
            }
            int mapId = isLocked ? table.unlockMap : table.id;
            // For a locked map the chooser opens on the required map, where the missing stars can
            // be earned.
            MapTableManager mapTable = Singleton<MainDataManager>.Instance.GetMapTableManByMapId(mapId);
            if (mapTable != null)
            {
                // The current map manager and table are set first, because the chooser is opened
                // without an argument of its own.
                Singleton<MainDataManager>.Instance.CurrentMapTableMan = mapTable;
                Singleton<MainDataManager>.Instance.CurrentMap = TableManager.GetMapByID(mapId);
                Singleton<UIManager>.Instance.OpenPopWindow("map/choose_level/Prefabs/choose_level", null);
            }
        }
    }
}
