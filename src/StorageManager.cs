/*
 * Holds the player's Storage. It is kept as JSON in a file under persistentDataPath: saved again in
 * the frame after any part changes (IsAutoDirty), and on pause and quit. While online, the changed
 * parts go to the game server every upload period and on return from the background
 * (HttpManager.UploadStorage); a failed upload marks them changed again. updatingPath records the
 * time of every upload, so that IsSame can tell which of the device's and the server's copies
 * continued the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class StorageManager : SingletonPersistent<StorageManager>
{
    private const string STORAGE_FILE = "storage.json";
    private const int MAX_UPDATING_PATH = 100;

    public bool m_UseLocalData;
    public bool m_HaveLocalData;

    private Storage m_Storage;
    private float m_UploadPeriod;
    private float m_UploadTime;
    private bool m_NeedSave;
    private bool m_UploadImmediately;

    // Null until Init.
    public Storage GetStorage()
    {
        return m_Storage;
    }

    public void Init()
    {
        m_Storage = CreateStorage();
        m_HaveLocalData = false;
    }

    public void LoadFromLocal()
    {
        string path = Path.Combine(Application.persistentDataPath, STORAGE_FILE);
        if (!File.Exists(path))
        {
            return;
        }
        try
        {
            Storage storage = JsonUtility.FromJson<Storage>(File.ReadAllText(path));
            if (storage != null)
            {
                storage.IsAutoDirty = false;
                m_Storage = storage;
                m_HaveLocalData = true;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("StorageManager: local storage is unreadable, " + e.Message);
        }
    }

    // 0: both copies have the same last upload; 2: the device's copy continued the server's;
    // 1: the server's copy continued the device's (or the device has none); 3: they went apart.
    public int IsSame(Storage server)
    {
        List<long> local = m_Storage.upgrade.updatingPath ?? new List<long>();
        List<long> remote = server.upgrade.updatingPath ?? new List<long>();
        long localLast = local.Count > 0 ? local[local.Count - 1] : 0;
        long remoteLast = remote.Count > 0 ? remote[remote.Count - 1] : 0;
        if (localLast == remoteLast)
        {
            return 0;
        }
        if (remoteLast == 0 || local.Contains(remoteLast))
        {
            return 2;
        }
        if (localLast == 0 || remote.Contains(localLast))
        {
            return 1;
        }
        return 3;
    }

    // Takes the given storage (a fresh one without) and saves it.
    public Storage ResetStorage(Storage storage = null)
    {
        m_Storage = storage ?? CreateStorage();
        m_NeedSave = true;
        return m_Storage;
    }

    public void SetDirty(bool uploadImmediately = false)
    {
        m_NeedSave = true;
        m_UploadImmediately = m_UploadImmediately || uploadImmediately;
    }

    public void SetUploadPeriod(float seconds)
    {
        m_UploadPeriod = seconds;
    }

    public void SetUploadImmediately()
    {
        m_UploadImmediately = true;
    }

    public void AddUpdatingPath(long time)
    {
        List<long> path = m_Storage.upgrade.updatingPath ?? new List<long>();
        path.Add(time);
        if (path.Count > MAX_UPDATING_PATH)
        {
            path.RemoveAt(0);
        }
        m_Storage.upgrade.updatingPath = path;
    }

    // The body of a whole-storage upload.
    public string GetStorageString(string json)
    {
        return "{\"storage\":" + json + "}";
    }

    public void RefreshDeviceData()
    {
        StorageDevice device = m_Storage.device;
        device.region = DeviceHelper.GetRegion();
        device.mem = DeviceHelper.GetTotalMemory();
        device.model = DeviceHelper.GetDeviceModel();
        device.locale = Singleton<LanguageManager>.Instance.CurrentLanguageName();
        device.origlocale = Application.systemLanguage.ToString();
        device.pt = DeviceHelper.GetPlatformCode(DeviceHelper.GetPlatformString());
        device.adid = DeviceHelper.GetAdjustId();
        device.ispad = DeviceHelper.IsiPad() ? 1 : 0;
    }

    public bool IsPurchaged()
    {
        return m_Storage.currency.purchase > 0;
    }

    // The new-player time runs from newBeeTimeDecUTCTimeInSeconds for newBeeTimeLeftInSeconds.
    public bool IsNewBee()
    {
        StorageGlobal global = m_Storage.global;
        return global.newBeeTimeLeftInSeconds - (Utils.TotalSeconds() - global.newBeeTimeDecUTCTimeInSeconds) > 0;
    }

    public void AddInterstitalAdCount(int place)
    {
        m_Storage.ad.adCount = AddAdCount(m_Storage.ad.adCount, place);
    }

    public void ResetInterstitalAdCount()
    {
        m_Storage.ad.adCount = new StorageAdItem[0];
    }

    public void AddRewardAdCount(int place)
    {
        m_Storage.ad.rewardCount = AddAdCount(m_Storage.ad.rewardCount, place);
    }

    public void ResetRewardAdCount()
    {
        m_Storage.ad.rewardCount = new StorageAdItem[0];
    }

    private StorageAdItem[] AddAdCount(StorageAdItem[] items, int place)
    {
        List<StorageAdItem> list = new List<StorageAdItem>(items ?? new StorageAdItem[0]);
        StorageAdItem item = list.Find(obj => obj.id == place);
        if (item == null)
        {
            item = new StorageAdItem() { id = place };
            list.Add(item);
        }
        item.time++;
        return list.ToArray();
    }

    private Storage CreateStorage()
    {
        Storage storage = new Storage();
        storage.global.installTime = Utils.TotalMilliseconds();
        return storage;
    }

    private void SaveToLocal()
    {
        m_NeedSave = false;
        m_Storage.IsAutoDirty = false;
        File.WriteAllText(Path.Combine(Application.persistentDataPath, STORAGE_FILE), m_Storage.ToJson());
    }

    private void Update()
    {
        if (m_Storage == null)
        {
            return;
        }
        if (m_NeedSave || m_Storage.IsAutoDirty)
        {
            SaveToLocal();
        }
        m_UploadTime += Time.deltaTime;
        if (m_UploadImmediately || (m_UploadPeriod > 0 && m_UploadTime >= m_UploadPeriod))
        {
            m_UploadTime = 0;
            m_UploadImmediately = false;
            if (!Singleton<LoginManager>.Instance.m_IsOffLine && m_Storage.IsDirty())
            {
                Singleton<HttpManager>.Instance.UploadStorage(OnUploaded);
            }
        }
    }

    private void OnUploaded(bool success, long responseCode, string error)
    {
        if (!success && m_Storage != null)
        {
            m_Storage.MergeDirty();
        }
    }

    // Saved on the way to the background; the changed parts go up on the way back.
    private void OnApplicationPause(bool pause)
    {
        if (pause && m_Storage != null)
        {
            SaveToLocal();
        }
        else if (!pause)
        {
            m_UploadImmediately = true;
        }
    }

    private void OnApplicationQuit()
    {
        if (m_Storage != null)
        {
            SaveToLocal();
        }
    }
}
