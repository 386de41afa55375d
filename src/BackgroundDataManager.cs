/*
 * Holds state that lives in memory for the session: the props chosen for the next level, bonuses
 * from the worn avatar items, level-entry bookkeeping, rate, like and bind popup throttling, and a
 * per-player record of which upgrade items count as already seen. The nested LevelPropsInfo and
 * AvataInfo objects are created lazily and then reused, so callers must Reset or recalculate them.
 * Each popup check pairs a once-per-day timestamp in LocalStorage with RateUsPopMark or
 * FbBindPopMark. The upgrade record is loaded from LocalStorage as JSON on first use, or seeded
 * from map storage, and is rewritten on every SetNewUpgradeRead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BackgroundDataManager : Singleton<BackgroundDataManager>
{
    /// <summary>
    /// Flags and counts for the props picked for the next level. CalculateExpAdd turns them into an
    /// experience bonus and GetSpeedAdd into a speed bonus.
    /// </summary>
    public class LevelPropsInfo
    {
        public bool UseAddTip = false;
        public bool UseSuperCooker = false;
        public bool UseMagicShoes = false;
        public int UseDiamondCookCount = 0;
        /// <summary>
        /// Used here only as the id in the log line. The bonus itself is looked up under props id
        /// 3.
        /// </summary>
        public int DiamondCookId = 0;
        public bool UseMoreCustomers =false;
        public bool UseMoreTimes = false;

        /// <summary>
        /// Adds one table bonus for each chosen prop, with the diamond cook bonus multiplied by its
        /// count. Example: if props 12 and 3 have expAdd 10 and 5, and UseAddTip is set with
        /// UseDiamondCookCount 2, the result is 0.10 + 2 × 0.05 = 0.20.
        /// </summary>
        public float CalculateExpAdd()
        {
            float expAdd = 0;

            if (UseAddTip)
            {
                float curExpAdd = GetExpAdd(12);
                expAdd += curExpAdd;
                Debug.LogFormat("Use props:[props id:{0}, count:{1}, expAdd:{2}]", 12, 1, curExpAdd);
            }
            if (UseSuperCooker)
            {
                float curExpAdd = GetExpAdd(1);
                expAdd += curExpAdd;
                Debug.LogFormat("Use props:[props id:{0}, count:{1}, expAdd:{2}]", 1, 1, curExpAdd);
            }
            if (UseMagicShoes)
            {
                float curExpAdd = GetExpAdd(2);
                expAdd += curExpAdd;
                Debug.LogFormat("Use props:[props id:{0}, count:{1}, expAdd:{2}]", 2, 1, curExpAdd);
            }
            if (UseDiamondCookCount > 0)
            {
                float curExpAdd = UseDiamondCookCount * GetExpAdd(3);
                expAdd += curExpAdd;
                Debug.LogFormat("Use props:[props id:{0}, count:{1}, expAdd:{2}]", DiamondCookId, UseDiamondCookCount, curExpAdd);
            }
            if (UseMoreCustomers)
            {
                float curExpAdd = GetExpAdd(14);
                expAdd += curExpAdd;
                Debug.LogFormat("Use props:[props id:{0}, count:{1}, expAdd:{2}]", 14, 1, curExpAdd);
            }
            if (UseMoreTimes)
            {
                float curExpAdd = GetExpAdd(15);
                expAdd += curExpAdd;
                Debug.LogFormat("Use props:[props id:{0}, count:{1}, expAdd:{2}]", 15, 1, curExpAdd);
            }

            return expAdd;
        }

        /// <summary>
        /// Divides the table value by 100, so 25 becomes 0.25. An id missing from the table adds
        /// nothing.
        /// </summary>
        private float GetExpAdd(int id)
        {
            TableProps props = TableManager.GetPropsByID(id);
            if (props != null)
                return props.expAdd / 100.0f;
            return 0;
        }

        public int GetSpeedAdd()
        {
            // Only the magic shoes give speed. The amount comes from the global config, not from
            // the props table.
            return UseMagicShoes ? Singleton<Globals>.Instance.V.propsSpeed : 0;
        }

        /// <summary>
        /// Clears every choice except DiamondCookId, which keeps its last value.
        /// </summary>
        public void Reset()
        {
            UseAddTip = false;
            UseSuperCooker = false;
            UseMagicShoes = false;
            UseDiamondCookCount = 0;
            UseMoreCustomers = false;
            UseMoreTimes = false;
        }
    }

    /// <summary>
    /// Speed and coin bonuses summed from the stored clothes, each stored adornment and the stored
    /// hairstyle.
    /// </summary>
    public class AvataInfo
    {
        public void CalculateAvataInfo()
        {
            // Resetting first keeps repeated calls from stacking bonuses. Any item whose id is not
            // found in its table is skipped.
            Reset();

            StorageAvatar avatar = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
            if (avatar != null)
            {
                TableAvatarClothes clothes = TableManager.GetAvatarClothesByID(avatar.clothes);
                if (clothes != null)
                {
                    Calculate(clothes.skillType, clothes.skillValue);
                }
                for (int i = 0; i < avatar.adorns.Count; i++)
                {
                    TableAvatarAdornment adorns = TableManager.GetAvatarAdornmentByID(avatar.adorns[i]);
                    if (adorns != null)
                    {
                        Calculate(adorns.skillType, adorns.skillValue);
                    }
                }
                TableAvatarHairStyle hairStyle = TableManager.GetAvatarHairStyleByID(avatar.hair);
                if (hairStyle != null)
                {
                    Calculate(hairStyle.skillType, hairStyle.skillValue);
                }
            }
        }

        private void Calculate(int skillType, int skillValue)
        {
            // Skill type 0 adds to speed and type 1 adds to coins. Any other type is ignored.
            // Example: clothes (0, 5) and a hairstyle (0, 3) give SpeedAdd 8 and CoinsAdd 0.
            switch (skillType)
            {
                case 0:
                    SpeedAdd += skillValue;
                    break;
                case 1:
                    CoinsAdd += skillValue;
                    break;
            }
        }
        public int SpeedAdd { get; set; }
        public int CoinsAdd { get; set; }

        public void Reset()
        {
            SpeedAdd = 0;
            CoinsAdd = 0;
        }
    }

    public List<LetterRewards> RewardsList;
    public LevelResult PreLevelResult;
    public bool IsLevelSuccessBack;
    public bool m_HasUnreadMessage = false;

    public bool IsTestSocial = false;

    public List<int> CurrentCompleteNewLevel = new List<int>();
    public int LastEnterLevelId = -1;
    public int LastEnterMapId = -1;

    public bool IsInIsland = true;
    public bool IsFirstEnterIsland = true;

    private LevelPropsInfo m_UseLevelPropsInfo;
    public LevelPropsInfo UseLevelPropsInfo()
    {
        // Creates one shared instance on first call and returns the same object afterwards, so its
        // choices persist until Reset.
        if (m_UseLevelPropsInfo == null)
            m_UseLevelPropsInfo = new LevelPropsInfo();
        return m_UseLevelPropsInfo;
    }

    private AvataInfo m_UseAvataInfo;
    public AvataInfo UseAvataInfo()
    {
        // Same lazy single instance as UseLevelPropsInfo. Call CalculateAvataInfo to refresh its
        // values.
        if (m_UseAvataInfo == null)
            m_UseAvataInfo = new AvataInfo();
        return m_UseAvataInfo;
    }

    /// <summary>
    /// RateUsPopMark blocks CanPopUpFbBind and FbBindPopMark blocks CanPopUpLikeUs while above
    /// zero. Each mark is decremented by the check it blocks.
    /// </summary>
    public int RateUsPopMark = 0;
    public int FbBindPopMark = 0;
    /// <summary>
    /// Number of later checks during which a shown rate or bind popup holds back the other popup.
    /// </summary>
    private int WaitLevel = 1;
    //进入游戏弹like提示框
    public bool CanPopRateUsOrLikeUs(System.Action callBack = null)
    {
        // Nothing is tried until the configured level is passed. On iOS and Android the rate popup
        // is tried first, and the bind popup only if the rate popup did not open. Other platforms
        // try only the like popup. When nothing opens, callBack runs right here, because otherwise
        // it is handed to the opened window instead.
        bool result = false;
        if (Utils.IsPassLevel(Singleton<Globals>.Instance.V.openRateusOrLikeUsLimit, true))
        {
            if (DeviceHelper.IsIOSOrAndroid())
            {
                //ios Android 
                if (!CanPopUpRateUs(callBack))
                {
                    if (!CanPopUpFbBind(callBack))
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                //wp
                if (!CanPopUpLikeUs(callBack))
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
        }

        if (!result)
        {
            if (callBack != null)
                callBack();
        }
        return result;
    }
    public bool CanPopUpRateUs(System.Action callBack = null)
    {
        // Opens the rate popup at most once per calendar day, only when online and only while the
        // stored rate record has liked == 0. The current second count is saved, cast to int.
        bool result = false;
        StorageRateUs rateData = SingletonPersistent<StorageManager>.Instance.GetStorage().rate;

        if (!Singleton<LoginManager>.Instance.IsOffline(false) && rateData != null && rateData.liked == 0)
        {
            // A missing timestamp reads as 0.
            int dt = LocalStorage.GetGlobalInt("RateUsDt", 0);
            if (!Utils.IsSameDay(dt, Utils.TotalSeconds()))
            {
                Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/rate_us", null, callBack);
                LocalStorage.SetGlobalInt("RateUsDt", (int)Utils.TotalSeconds());
                // Holds back the bind popup for the next WaitLevel bind checks.
                RateUsPopMark = WaitLevel;
                result = true;
            }
        }
        return result;
    }

    private bool CanIosRateUs()
    {
        // True once at least openIosRateusDay days, as counted by Utils.GetDayInterval, have
        // passed since the stored rate popup time.
        StorageRateUs rateData = SingletonPersistent<StorageManager>.Instance.GetStorage().rate;
        int dt = LocalStorage.GetGlobalInt("RateUsDt", 0);
        long curdt = Utils.TotalSeconds();
        if (Utils.GetDayInterval(curdt, dt) >= Singleton<Globals>.Instance.V.openIosRateusDay)
        {
            return true;
        }
        return false;
    }
    public bool CanPopUpLikeUs(System.Action callBack = null)
    {
        // Uses the same daily throttle as the rate popup under its own key, and is also blocked
        // while FbBindPopMark is above zero.
        bool result = false;
        StorageLikeUs likeUsData = SingletonPersistent<StorageManager>.Instance.GetStorage().like;
        if (!Singleton<LoginManager>.Instance.IsOffline(false) && likeUsData != null && likeUsData.liked == 0 && FbBindPopMark == 0)
        {
            int dt = LocalStorage.GetGlobalInt("LikeUsDt", 0);
            if (!Utils.IsSameDay(dt, Utils.TotalSeconds()))
            {
                Singleton<UIManager>.Instance.OpenPopWindow("Facebook/Prefabs/facebook_like", null, callBack);
                LocalStorage.SetGlobalInt("LikeUsDt", (int)Utils.TotalSeconds());
                result = true;
            }
        }
        // The decrement comes after the check and happens whether or not the popup opened, so a
        // mark of 1 blocks exactly one call.
        if (FbBindPopMark > 0)
        {
            FbBindPopMark--;
        }
        return result;
    }
    public bool CanPopUpFbBind(System.Action callBack = null)
    {
        // Shown at most once per day, only when online, only when no social id is stored, and not
        // while RateUsPopMark is above zero.
        bool result = false;
        StorageFbBind fbbindInfo = SingletonPersistent<StorageManager>.Instance.GetStorage().fbbind;
        StorageBasic userInfo = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
        int dt = LocalStorage.GetGlobalInt("FbBindDt", 0);
        if (!Singleton<LoginManager>.Instance.IsOffline(false) && string.IsNullOrEmpty(userInfo.fbId) && RateUsPopMark == 0 && !Utils.IsSameDay(dt, Utils.TotalSeconds()))
        {
            LocalStorage.SetGlobalInt("FbBindDt", (int)Utils.TotalSeconds());
            Singleton<UIManager>.Instance.ShowPageOnMsgBoxNode("Facebook/Prefabs/facebook_login", null, null, callBack);
            // Holds back the like popup for the next WaitLevel like checks.
            FbBindPopMark = WaitLevel;
            result = true;
        }
        // Example: after the rate popup sets the mark to 1, the next bind check fails on
        // RateUsPopMark == 0 and drops the mark to 0, so the check after that can show the popup
        // again.
        if (RateUsPopMark > 0)
        {
            RateUsPopMark--;
        }
        return result;
    }

    [Serializable]
    class NewUpgradeData
    {
        [Serializable]
        public class Data
        {
            public int mapId;
            public List<int> items = new List<int>();
        }

        public List<NewUpgradeData.Data> newDatas = new List<NewUpgradeData.Data>();

        public bool GetIsNewUpgrade(int mapId, int levelId)
        {
            // Returns true unless the id is recorded for that map, so an unknown map reports every
            // item as new.
            NewUpgradeData.Data data = newDatas.Find(entry =>
            {
                return entry.mapId == mapId;
            });
            if (data != null && data.items.Contains(levelId))
            {
                return false;
            }
            return true;
        }

        public void SetNewUpgradeRead(int mapId, int levelId)
        {
            // Adds the id to the map's list, creating the map entry on first use. An id already
            // present is not added twice.
            NewUpgradeData.Data data = newDatas.Find(entry =>
            {
                return entry.mapId == mapId;
            });

            if (data != null)
            {
                if (!data.items.Contains(levelId))
                    data.items.Add(levelId);
            }
            else
            {
                NewUpgradeData.Data newData = new NewUpgradeData.Data();
                newData.items.Add(levelId);
                newData.mapId = mapId;

                newDatas.Add(newData);
            }
        }
    }

    private NewUpgradeData m_NewUpgradeData;
    /// <summary>
    /// Key prefix. The player id, or the device id while the player id is 0, is appended so each
    /// player keeps a separate record.
    /// </summary>
    public string NewUpgradeDataKey = "newUpgrade";

    private void GetNewUpgradeData()
    {

        // Loads the record once and caches it until ClearNewUpgradeData. A seeded record stays in
        // memory only and is not written back until SetNewUpgradeRead saves it.
        if (m_NewUpgradeData == null)
        {
            var playerId = Singleton<NetworkManager>.Instance.playerId;
            var deviceId = playerId != 0 ? playerId.ToString() : DeviceHelper.GetOpenUDID();

            string strData = LocalStorage.GetGlobalString(NewUpgradeDataKey + deviceId);
            if (string.IsNullOrEmpty(strData))
            {
                m_NewUpgradeData = new NewUpgradeData();
                //添加以前有屏蔽new的关卡
                StorageMapProxy mapProxy = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy;
                // Seeding marks as seen every id already in a map's newId list. It also marks
                // every upgrade item whose unlock level the map's newest level has reached and
                // whose current level is 0 or more.
                for (int i = 0; i < mapProxy.maps.Length; ++i)
                {
                    StorageMap map = mapProxy.maps[i];
                    int mapId = map.mapId;
                    if (map.newId != null && map.newId.Count > 0)
                    {
                        List<int> newIds = map.newId;
                        foreach (var itemId in newIds)
                        {
                            m_NewUpgradeData.SetNewUpgradeRead(mapId, itemId);
                        }
                    }

                    Storage storageData = SingletonPersistent<StorageManager>.Instance.GetStorage();
                    StorageMap storageMap = storageData.mapProxy.GetStorageMap(mapId, true);
                    int maxLevel = storageMap.GetNewestLevel(true);

                    UpgradeTableData upgradeData = Singleton<MainDataManager>.Instance.GetUpgradeTableData(mapId);
                    if (upgradeData != null)
                    {
                        foreach (var kv in upgradeData.GetUpgradeDic())
                        {
                            UpgradeData upgradeConfig = kv.Value;

                            bool canShow = maxLevel >= upgradeConfig.m_UnlockLevel;
                            int curLevel = upgradeData.GetCurrentLevel(upgradeConfig.m_Type, upgradeConfig.m_TargetId);
                            // Example: with a newest level of 12 and an m_UnlockLevel of 10, an
                            // item at current level 0 is marked seen. A negative current level
                            // leaves it new.
                            if (curLevel >= 0 && canShow)
                            {
                                m_NewUpgradeData.SetNewUpgradeRead(mapId, upgradeConfig.m_ItemId);
                            }
                        }
                    }
                }
            }
            else
            {
                // A saved record replaces seeding entirely, so no map data is read.
                m_NewUpgradeData = JsonUtility.FromJson<NewUpgradeData>(strData);
            }
        }
    }

    public bool IsNewUpgrade(int mapId, int levelId)
    {
        GetNewUpgradeData();
        bool newUpgrade = m_NewUpgradeData.GetIsNewUpgrade(mapId, levelId);
        return newUpgrade;
    }

    public void SetNewUpgradeRead(int mapId, int levelId)
    {
        // Writes the whole record as JSON after each change, under the same player- or
        // device-based key used for loading.
        GetNewUpgradeData();
        m_NewUpgradeData.SetNewUpgradeRead(mapId, levelId);

        var playerId = Singleton<NetworkManager>.Instance.playerId;
        var deviceId = playerId != 0 ? playerId.ToString() : DeviceHelper.GetOpenUDID();

        string strData = JsonUtility.ToJson(m_NewUpgradeData);
        LocalStorage.SetGlobalString(NewUpgradeDataKey + deviceId, strData);
    }

    public void ClearNewUpgradeData()
    {
        // Drops the cache so the next call reloads or reseeds under the key for the current player
        // id.
        m_NewUpgradeData = null;
    }
}
