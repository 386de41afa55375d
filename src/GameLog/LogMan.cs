/*
 * Builds analytics events for gameplay, purchases, ads, avatars and UI, turns each into JSON and
 * posts them in batches to the log server. A public LogMan record method takes an event object
 * from the Drarevex pool, fills its own fields and hands it to SendToServer. There,
 * EventLog.ToJson first stamps the fields every event shares, taken from storage, device and
 * manager singletons. SendToServer then wraps the JSON with its event type and holds it in
 * m_AllLogToSend; on a flushing call it joins every held event into one envelope on SendList.
 * Update posts SendList entries at most one per SendInterval, so nothing leaves the device until
 * Update runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

using Drarevex;


namespace GameLog
{
    /// <summary>
    /// Same shape as the {"type": ..., "value": ...} wrapper that SendToServer builds by string
    /// formatting for each event.
    /// </summary>
    [System.Serializable]
    public class LogObj
    {
        public string type;
        public EventLog value;
    }

    /// <summary>
    /// Matches the envelope SendToServer writes by hand: a content object holding projName and the
    /// actions array of wrapped events.
    /// </summary>
    [System.Serializable]
    public class SendContent
    {
        [System.Serializable]
        public class Content
        {
            public string projName;
            public List<LogObj> actions = new List<LogObj>();
        }

        public Content content = new Content();
    }

    /// <summary>
    /// Base of every event. JsonUtility writes the public fields of this class and of the subclass
    /// as JSON keys, so renaming a field changes the key the log server receives.
    /// </summary>
    [System.Serializable]
    public class EventLog
    {
        public string playerType;       //胖友类型 customer|facebook
        public string Region;           //国家地区
        public long TotalMemory;        //内存大小
        public string Model;            //设备型号
        public int offline;             //是否断网
        public int levelid;
        public string locale;
        public int clientVer;           //客户端版本
        public string resVersion;       //资源版本
        public long time;            //时间
        public string deviceId;         //设备id
        public string PID;              //服务器返回的玩家id
        public string platform;         //平台
        public string PT;               //设备平台
        public string UDID;             //OpenUDID，用于唯一确定一台设备
        public string facebookId;       //玩家的facebook id
        public string FBID;             //FB_ID
        public double IAP;              //内购额度
        public int gV;
        public string g;
        public long createTime;

        /// <summary>
        /// Stamps the shared fields at serialization time, so every event carries values current at
        /// the moment of sending, and anything set on these fields beforehand is overwritten. When
        /// storage is null, IAP, gV, g and createTime are not assigned and keep whatever the object
        /// already holds.
        /// </summary>
        public void CreateCommon(string type)
        {
            var storage = StorageManager.Instance.GetStorage();

            // No storage or an empty Facebook id gives playerType "customer"; any non-empty id
            // gives "facebook", and FBID repeats the same id.
            facebookId = storage != null ? storage.basic.fbId : string.Empty;
            FBID = facebookId;
            playerType = string.IsNullOrEmpty(facebookId) ? "customer" : "facebook";
            Region = DeviceHelper.GetRegion();
            TotalMemory = DeviceHelper.GetTotalMemory();
            Model = DeviceHelper.GetDeviceModel();
            offline = LoginManager.Instance.GetNetStatus();
            levelid = BackgroundDataManager.Instance.LastEnterLevelId;
            locale = LanguageManager.Instance.CurrentLanguageName();
            clientVer = Config.GetAppVersion();
            resVersion = Fenvitec.BundleUpdate.Instance.Version;
            time = Utils.TotalMilliseconds();
            deviceId = DeviceHelper.GetOpenUDID();
            PID = NetworkManager.Instance.playerId.ToString();
            platform = DeviceHelper.GetPlatformString();
            PT = DeviceHelper.GetPlatformString();
            // When playerId prints as "0", PID falls back to the device OpenUDID; UDID then copies
            // whichever value PID ended with, so the two always match.
            if (PID == "0")
            {
                PID = DeviceHelper.GetOpenUDID();
            }
            UDID = PID;

            if (storage != null)
            {
                IAP = storage.currency.TotalPaymentUS;

                // A createTime of 0 falls back to installTime; LoginRecord and UIClickRecord apply
                // the same rule to their own timestamps.
                long createTimeVar = storage.global.createTime;
                if (createTimeVar == 0)
                {
                    createTimeVar = storage.global.installTime;
                }

                gV = storage.global.gv;
                g = storage.global.g;
                this.createTime = createTimeVar;
            }
        }

        /// <summary>
        /// CreateCommon must run before serializing so the shared fields are filled. The event type
        /// string does not appear in the returned JSON; SendToServer adds it in the wrapper.
        /// </summary>
        public string ToJson(string type)
        {
            CreateCommon(type);
            return JsonUtility.ToJson(this);
        }

        /// <summary>
        /// A null or empty result keeps an event off the SDK data-stat channel in SentToChannel;
        /// among these classes only LoginLog and PurchaseLog override it.
        /// </summary>
        public virtual string CreateChannelEvent()
        {
            return null;
        }
    }

    [System.Serializable]
    public class EnterLevel : EventLog
    {
        public int levelId;
        public int mapId;
        public long levelStartTime;
        public bool isNewPlayer;
        public bool isFirstStart;
        public bool isInfiniteEnergy;
        public string levelTag;

        /// <summary>
        /// EnterLevelRecord assigns these same four fields again after taking the object from the
        /// pool, so the logged values reflect that call even when this constructor ran earlier.
        /// </summary>
        public EnterLevel()
        {
            this.levelStartTime = Utils.TotalMilliseconds();
            this.isNewPlayer = StorageManager.Instance.IsNewBee();
            // True only when global.firstPlay equals 1.
            this.isFirstStart = StorageManager.Instance.GetStorage().global.firstPlay == 1;
            this.isInfiniteEnergy = EnergyManager.Instance.IsEnergyUnlimit();
        }
    }

    /// <summary>
    /// Built with map, level and tag, completed by SetLevelResult, and sent through
    /// LevelInfoRecord, which neither takes it from nor returns it to the object pool.
    /// </summary>
    [System.Serializable]
    public class LevelEndInfo : EventLog
    {
        public int score;
        public int stars;
        public long levelStartTime;
        public int levelId;
        public string levelTag;
        public int mapId;
        public int enter_time;
        public int kitchenUpgrade;
        public int foodUpgrade;
        public bool isNewPlayer;
        public bool isFirstStart;
        public bool isFirstTimeReachTheStars;
        public bool break_level;
        public int exp;
        public int valid_action;
        public int customer_order;
        public int customer_complete_count;
        public int diamond_food_used;
        public int vip_customer_complete_count;

        /// <summary>
        /// A property rather than a field, so JsonUtility leaves it out of the JSON, unlike
        /// average_satisfy.
        /// </summary>
        public float SatisfySum { get; set; }
        public int food_total_count;
        public int complete_food_count;
        public int burned_food_count;
        public int throwed_food_count;
        public int tips;
        public int max_combo;
        public int combo_interrupt_count;
        public float average_satisfy;
        public int throw_money_total;
        public ExtraCustomer extraCustomer = new ExtraCustomer();
        public DiamondFood diamondFood = new DiamondFood();
        public FriendHelp friendHelp = new FriendHelp();
        [System.Serializable]
        public class ExtraCustomer
        {
            public bool isPoped;
            public int popedCount;
            public int buyCount;
            public int buyWithAdCount;
            public string status;
        }

        [System.Serializable]
        public class DiamondFood
        {
            public int buyCount;
        }

        [System.Serializable]
        public class FriendHelp
        {
            public int num;
            public int payback;
        }

        public LevelEndInfo(int mapid, int levelid, string leveltag)
        {
            this.mapId = mapid;
            this.levelId = levelid;
            this.levelTag = leveltag;
        }

        /// <summary>
        /// Copies score, stars, exp and tips from the LevelResult and the max combo from
        /// LevelManager, and refreshes the new-player flags; the upgrade totals come from the
        /// current map's stored data.
        /// </summary>
        public void SetLevelResult(int enterTime, bool firstTimeToThisStars, LevelResult result)
        {
            enter_time = enterTime;
            score = result.TotalPoint;
            stars = result.GetStar();
            exp = result.Exp;
            tips = result.Tip;
            max_combo = LevelManager.Instance.MaxComboLevel;
            isFirstTimeReachTheStars = firstTimeToThisStars;

            // This local mapId shadows the field: the upgrade lookup uses MainDataManager's
            // current map, while the mapId field keeps the value given to the constructor.
            var mapId = MainDataManager.Instance.CurrentMapId;
            var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapId, true);
            // With no stored map, foodUpgrade and kitchenUpgrade are left as they were.
            if (storageMap != null)
            {
                foodUpgrade = storageMap.GetCurrentTotalFoodUpgradeLevel();
                kitchenUpgrade = storageMap.GetCurrentTotalCookUpgradeLevel();
            }

            this.isNewPlayer = StorageManager.Instance.IsNewBee();
            this.isFirstStart = StorageManager.Instance.GetStorage().global.firstPlay == 1;
        }
    }

    /// <summary>
    /// last_iap is nonzero only on a spending change that follows an iap grant of the same item;
    /// ItemChangeRecord keeps that pairing.
    /// </summary>
    [System.Serializable]
    public class ItemChange : EventLog
    {
        public string item;
        public int delta;
        public string itemChangeReason;
        public int param;
        public int current;
        public int last_iap;
    }

    /// <summary>
    /// arg1 carries the account creation time, or the install time when that is 0, as set by
    /// LoginRecord.
    /// </summary>
    [System.Serializable]
    public class LoginLog : EventLog
    {
        public int user_action = 4;
        public long arg1;

        /// <summary>
        /// A non-empty name makes SentToChannel forward this event to the SDK data-stat service as
        /// well as queueing it for the log server.
        /// </summary>
        public override string CreateChannelEvent()
        {
            return "social_login";
        }
    }

    /// <summary>
    /// price is the price passed to PurchaseRecord or, when that is 0, the table price; priceUS is
    /// always the table price.
    /// </summary>
    [System.Serializable]
    public class PurchaseLog : EventLog
    {
        public int purchase_retCode;
        public int purchase_page = 4;
        public int user_action = 4;
        public string pid;
        public int productType;
        public int productCount;
        public double price;
        public double priceUS;
        public int cur_level;
        public int cur_diamond;
        public int cur_coin;
        public int cur_mapId;
        public string session_id;

        public override string CreateChannelEvent()
        {
            return "purchase";
        }
    }

    /// <summary>
    /// One record per step of a purchase, tied to the open shop by session_id; it has no channel
    /// event, so it goes only to the log server.
    /// </summary>
    [System.Serializable]
    public class PurchaseDetail : EventLog
    {
        public string pid;
        public string purchaseId;
        public int productType;
        public int productCount;
        public double price;
        public double priceUS;

        public string session_id;
        public int cur_level;
        public string cur_level_tag;
        public int cur_diamond;
        public int cur_coin;
        public int cur_mapId;

        public string status;
        public string step;
    }

    /// <summary>
    /// cur_page holds the AdPage value; req and imp are per-place counts whose list position is the
    /// place, built by AdRecord.
    /// </summary>
    [System.Serializable]
    public class AdInfo : EventLog
    {
        public int cur_page;
        public string channel;
        public int location;
        public int readyTimes;
        public string placement;
        public List<Req> req;
        public List<Imp> imp;

        [System.Serializable]
        public class Req
        {
            public int place;
            public int times;
        }

        [System.Serializable]
        public class Imp
        {
            public int place;
            public int times;
        }
    }

    /// <summary>
    /// installTs and createTs are 0 when storage is missing; cliTs is Utils.TotalMilliseconds() at
    /// the call.
    /// </summary>
    [System.Serializable]
    public class UserStep : EventLog
    {
        public int step;
        public int arg1;
        public long installTs;
        public long createTs;
        public bool getData;
        public long cliTs;
    }

    [System.Serializable]
    public class UIClickInfo : EventLog
    {
        public int location;
        public int eventId;
        public int subjectId;
        public string arg1;
        public string arg2;
        public string arg3;
        public long cliTs;
        public long installTs;
        public long createTs;
        public bool getData;

        /// <summary>
        /// This FBID hides the one on EventLog: UIClickRecord writes this field, while CreateCommon
        /// writes the inherited one.
        /// </summary>
        public string FBID;
    }

    [System.Serializable]
    public class ErrorInfo : EventLog
    {
        public string protocol;
        /// <summary>
        /// The error kind passed to ErrorRecord, separate from the event type string SendToServer
        /// puts in the wrapper.
        /// </summary>
        public string type;
        public int errno;
        public string errmsg;
    }

    /// <summary>
    /// The list fields hold the caller's lists by reference; they are serialized inside
    /// SendToServer before AvataBuyRecord returns, so later changes to those lists do not reach the
    /// sent record.
    /// </summary>
    [System.Serializable]
    public class AvataBuyInfo : EventLog
    {
        public string status;
        public int buy_cloths;
        public int buy_haris;
        public List<int> buy_adorns;
        public List<int> cur_cloths;
        public List<int> cur_hairs;
        public List<int> cur_adorns;
        public int cur_diamond;
        public int cur_coin;
        public int cur_level;
        public int costDiamond;
        public int costCoin;
    }

    [System.Serializable]
    public class AvataSelectInfo : EventLog
    {
        public int cur_diamond;
        public int cur_coin;
        public int cur_level;
        public int sel_cloths;
        public int sel_haris;
        public List<int> sel_adorns;
        public List<int> cur_cloths;
        public List<int> cur_hairs;
        public List<int> cur_adorns;
    }

    [System.Serializable]
    public class AvatWearInfo : EventLog
    {
        public int cur_diamond;
        public int cur_coin;
        public int cur_level;
        public int cur_cloth;
        public int cur_hair;
        public List<int> cur_adorns;
    }

    [System.Serializable]
    public class LikeUsInfo : EventLog
    {
        public string action;
    }

    /// <summary>
    /// items mirrors the Props list given to DailyBonusRecord as id and amount pairs.
    /// </summary>
    [System.Serializable]
    public class DailyBonusInfo : EventLog
    {
        public List<Item> items;
        public int days;

        [System.Serializable]
        public class Item
        {
            public int itemId;
            public int count;
        }
    }

    [System.Serializable]
    public class EnergyExchangeInfo : EventLog
    {
        public string action;
        public int involvedFriendCount;
    }
}

/// <summary>
/// Every pooled record method follows the same order: AllocTyped, fill fields, SendToServer, Free.
/// Free comes only after SendToServer has turned the object into a string, so returning it to the
/// pool cannot change text already queued.
/// </summary>
public class LogMan : Singleton<LogMan>
{
    /// <summary>
    /// LogMan类를 생성할 때 SendInterval를 1초로 설정하고 SendList에 있는 내용을
    /// SendInterval시간간격마다 서버에 전송하는 방식으로 log스트림을 관리힌다.
    /// </summary>
    public int m_RewardAdReadyTimes = 0;
    /// <summary>
    /// Wrapped events waiting for a flushing SendToServer call; events logged with flush false stay
    /// here until one arrives.
    /// </summary>
    List<string> m_AllLogToSend = new List<string>();
    /// <summary>
    /// Per item type, the delta of the latest positive iap grant, kept until the next spending
    /// change of that item reads and removes it.
    /// </summary>
    Dictionary<string, int> lastIAPItemCount = new Dictionary<string, int>();
    /// <summary>
    /// Makes each UserStepType log once per LogMan instance; the list is held in memory only.
    /// </summary>
    private List<UserStepType> m_UserStepUploaded = new List<UserStepType>();
    /// <summary>
    /// Gives purchase logs a session id: PopupShop pushes a new id and CloseShop pops one, so the
    /// two calls must pair.
    /// </summary>
    public IDContext CurrentShopOpenId = new IDContext();

    public class IDContext
    {
        private List<string> m_Id = new List<string>();

        /// <summary>
        /// Ids are the date string, an underscore and a random number from 1 to 9999, since
        /// Random.Range with int bounds excludes the maximum.
        /// </summary>
        public string MakeId()
        {
            return Utils.GetDateString() + "_" + UnityEngine.Random.Range(1, 10000).ToString();
        }

        public void Push()
        {
            m_Id.Push(MakeId());
        }

        /// <summary>
        /// Does nothing when no id is held, so an extra CloseShop leaves the context empty.
        /// </summary>
        public void Pop()
        {
            if (m_Id.Count > 0)
            {
                m_Id.Dequeue();
            }
        }

        /// <summary>
        /// Returns an empty string when no id is held, so purchase logs made then carry an empty
        /// session_id.
        /// </summary>
        public string Current()
        {
            if (m_Id.Count > 0)
            {
                return m_Id.StackPeek();
            }
            return "";
        }
    }
    /// <summary>
    /// Ad counters indexed by place; when AdInfo sends them, AdRecord turns index i into place i.
    /// </summary>
    public List<int> m_AdRequests = new List<int>();
    public List<int> m_AdImpression = new List<int>();

    /// <summary>
    /// Flushes, so this event and any held ones go into the next envelope.
    /// </summary>
    public void EnterLevelRecord(int map, int level, string tag)
    {
        var logData = Drarevex.ObjectPool.Get<GameLog.EnterLevel>().AllocTyped();
        logData.levelId = level;
        logData.mapId = map;
        logData.levelTag = tag;
        logData.levelStartTime = Utils.TotalMilliseconds();
        logData.isNewPlayer = StorageManager.Instance.IsNewBee();
        logData.isFirstStart = StorageManager.Instance.GetStorage().global.firstPlay == 1;
        logData.isInfiniteEnergy = EnergyManager.Instance.IsEnergyUnlimit();
        this.SendToServer(logData, "EnterLevel", true);
        Drarevex.ObjectPool.Get<GameLog.EnterLevel>().Free(logData);
    }

    /// <summary>
    /// The caller keeps ownership of logData; it is flushed but not returned to the pool here.
    /// </summary>
    public void LevelInfoRecord(GameLog.LevelEndInfo logData)
    {
        this.SendToServer(logData, "LevelInfo", true);
    }

    /// <summary>
    /// Tracks purchased amounts so a later spend can report them. Example: ("diamond", 100, "iap")
    /// stores 100; a following call with delta -30 for "diamond" logs last_iap 100 and removes the
    /// entry, so the next spend logs last_iap 0. Positive non-iap changes and changes to other
    /// items leave the entry alone.
    /// </summary>
    public void ItemChangeRecord(string itemType, int delta, string reason, int param, int current)
    {
        var logData = Drarevex.ObjectPool.Get<GameLog.ItemChange>().AllocTyped();
        logData.item = itemType;
        logData.delta = delta;
        // A null or empty reason is logged as "-1".
        logData.itemChangeReason = string.IsNullOrEmpty(reason) ? "-1" : reason;
        logData.param = param;
        logData.current = current;
        logData.last_iap = 0;

        // A second iap grant before any spend replaces the stored amount rather than adding to it.
        if (reason == "iap" && delta > 0)
        {
            if (lastIAPItemCount.ContainsKey(itemType))
            {
                lastIAPItemCount[itemType] = delta;
            }
            else
            {
                lastIAPItemCount.Add(itemType, delta);
            }
        }
        else if (delta < 0 && lastIAPItemCount.ContainsKey(itemType))
        {
            logData.last_iap = lastIAPItemCount[itemType];
            lastIAPItemCount.Remove(itemType);
        }

        // Sent without flush: the event waits in m_AllLogToSend until a later flushing record.
        this.SendToServer(logData, "ItemChange");
        Drarevex.ObjectPool.Get<GameLog.ItemChange>().Free(logData);
    }

    public void LoginRecord()
    {
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();

        // 有可能因为还没同步新账号而是空的
        long createTime = (storage != null ? storage.global.createTime : 0);
        // With no storage both lookups give 0, so arg1 is 0.
        if (createTime == 0)
        {
            createTime = (storage != null ? storage.global.installTime : 0);
        }

        var logData = Drarevex.ObjectPool.Get<GameLog.LoginLog>().AllocTyped();
        logData.user_action = 4;
        logData.arg1 = createTime;
        this.SendToServer(logData, "LoginRecord", true);
        Drarevex.ObjectPool.Get<GameLog.LoginLog>().Free(logData);
    }

    public void PopupShop()
    {
        CurrentShopOpenId.Push();
    }

    public void CloseShop()
    {
        CurrentShopOpenId.Pop();
    }

    /// <summary>
    /// A price of 0 falls back to the table price, so price and priceUS then match; e.g. price 0
    /// with a table price of 5 logs 5 for both.
    /// </summary>
    public void PurchaseRecord(TableShop shopData, int price)
    {
        var logData = Drarevex.ObjectPool.Get<GameLog.PurchaseLog>().AllocTyped();
        logData.pid = shopData.product_id;
        logData.productType = 0;
        logData.productCount = shopData.amount;
        logData.price = price == 0 ? shopData.price : price;
        logData.priceUS = shopData.price;
        logData.session_id = CurrentShopOpenId.Current();
        logData.cur_level = BackgroundDataManager.Instance.LastEnterLevelId;
        logData.cur_diamond = StorageManager.Instance.GetStorage().currency.diamonds;
        logData.cur_coin = StorageManager.Instance.GetStorage().currency.coins;
        logData.cur_mapId = BackgroundDataManager.Instance.LastEnterMapId;
        this.SendToServer(logData, "PurchaseRecord", true);
        Drarevex.ObjectPool.Get<GameLog.PurchaseLog>().Free(logData);
    }

    /// <summary>
    /// The price comes from the session's IAP product info when a session with an IapSession is
    /// given, otherwise from the shop table; priceUS is always the table price and cur_level_tag is
    /// fixed to "None".
    /// </summary>
    public void PurchaseStepRecord(TableShop shopData, string purchaseId, string step, PurchaseSession session = null, string status = null)
    {
        var logData = Drarevex.ObjectPool.Get<GameLog.PurchaseDetail>().AllocTyped();
        double price = shopData.price;
        if (session != null && session.IapSession != null)
        {
            price = session.IapSession.productInfo.price;
        }
        logData.pid = shopData.product_id;
        logData.purchaseId = purchaseId;
        logData.productType = 0;
        logData.productCount = shopData.amount;
        logData.price = price;
        logData.priceUS = shopData.price;
        logData.session_id = CurrentShopOpenId.Current();
        logData.cur_level = BackgroundDataManager.Instance.LastEnterLevelId;
        logData.cur_diamond = StorageManager.Instance.GetStorage().currency.diamonds;
        logData.cur_coin = StorageManager.Instance.GetStorage().currency.coins;
        logData.cur_mapId = BackgroundDataManager.Instance
            .LastEnterMapId;
        logData.cur_level_tag = "None";
        logData.status = status;
        logData.step = step;
        this.SendToServer(logData, "PurchaseDetail", true);
        Drarevex.ObjectPool.Get<GameLog.PurchaseDetail>().Free(logData);
    }

    /// <summary>
    /// Inside the island, location is 1 and subjectId 0; elsewhere location is 0 and subjectId is
    /// the last entered level. getData is true only when a Facebook id is stored.
    /// </summary>
    public void UIClickRecord(UIClick id, string arg1 = "", string arg2 = "", string arg3 = "")
    {
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();

        // 有可能因为还没同步新账号而是空的
        long createTime = (storage != null ? storage.global.createTime : 0);
        if (createTime == 0)
        {
            createTime = (storage != null ? storage.global.installTime : 0);
        }

        string fbId = storage != null ? storage.basic.fbId : string.Empty;

        var logData = Drarevex.ObjectPool.Get<GameLog.UIClickInfo>().AllocTyped();
        logData.location = BackgroundDataManager.Instance.IsInIsland ? 1 : 0;
        logData.eventId = (int)id;
        logData.arg1 = arg1;
        logData.arg2 = arg2;
        logData.arg3 = arg3;
        // CreateCommon later writes clientVer again with the same Config.GetAppVersion value.
        logData.clientVer = Config.GetAppVersion();
        logData.subjectId = BackgroundDataManager.Instance.IsInIsland ? 0 : BackgroundDataManager.Instance.LastEnterLevelId;
        logData.getData = !string.IsNullOrEmpty(fbId);
        logData.createTs = createTime;
        logData.cliTs = Utils.TotalMilliseconds();

        logData.FBID = fbId;

        this.SendToServer(logData, "uiClick", true);
        Drarevex.ObjectPool.Get<GameLog.UIClickInfo>().Free(logData);
    }

    /// <summary>
    /// A repeat call for an already recorded step returns before anything is allocated.
    /// </summary>
    public void UserStepRecord(UserStepType step, bool getData = true)
    {
        if (m_UserStepUploaded.Contains(step))
        {
            return;
        }

        // The step is marked as soon as it is queued, and nothing here unmarks it.
        m_UserStepUploaded.Add(step);

        // Without storage, installTs and createTs are 0; unlike LoginRecord, createTs does not
        // fall back to the install time.
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();

        var logData = Drarevex.ObjectPool.Get<GameLog.UserStep>().AllocTyped();
        logData.step = (int)step;
        logData.arg1 = 0;
        logData.installTs = storage != null ? storage.global.installTime : 0;
        logData.createTs = storage != null ? storage.global.createTime : 0;
        logData.getData = getData;
        logData.cliTs = Utils.TotalMilliseconds();
        this.SendToServer(logData, "userStep", true);
        Drarevex.ObjectPool.Get<GameLog.UserStep>().Free(logData);
    }

    public void ErrorRecord(string protocol, string errortype, int errorno, string errormsg)
    {
        var logData = Drarevex.ObjectPool.Get<GameLog.ErrorInfo>().AllocTyped();
        logData.protocol = protocol;
        logData.type = errortype;
        logData.errno = errorno;
        logData.errmsg = errormsg;
        this.SendToServer(logData, "ErrorInfo", true);
        Drarevex.ObjectPool.Get<GameLog.ErrorInfo>().Free(logData);
    }

    /// <summary>
    /// Stores the passed lists by reference; cur_level comes from the last entered level rather
    /// than a parameter.
    /// </summary>
    public void AvataBuyRecord(string status, int buy_cloths, int buy_hairs, List<int> buy_adorns, List<int> cur_cloths, List<int> cur_hairs, List<int> cur_adorns, int currentDiamond, int currentCoin, int costDiamond, int costCoin)
    {
        var logData = Drarevex.ObjectPool.Get<GameLog.AvataBuyInfo>().AllocTyped();
        logData.status = status;
        logData.buy_cloths = buy_cloths;
        logData.buy_haris = buy_hairs;
        logData.buy_adorns = buy_adorns;
        logData.cur_cloths = cur_cloths;
        logData.cur_hairs = cur_hairs;
        logData.cur_adorns = cur_adorns;
        logData.cur_diamond = currentDiamond;
        logData.cur_coin = currentCoin;
        logData.cur_level = BackgroundDataManager.Instance.LastEnterLevelId;
        logData.costDiamond = costDiamond;
        logData.costCoin = costCoin;
        this.SendToServer(logData, "AvataBuy", true);
        Drarevex.ObjectPool.Get<GameLog.AvataBuyInfo>().Free(logData);
    }

    /// <summary>
    /// The owned hair, adorn and cloth lists come from stored avatar data and are assigned by
    /// reference, then serialized before this method returns.
    /// </summary>
    public void AvataSelectRecord(int sel_cloths, int sel_hairs, List<int> sel_adorns)
    {
        var currentCurrency = StorageManager.Instance.GetStorage().currency;
        var avata = StorageManager.Instance.GetStorage().avatar;
        var logData = Drarevex.ObjectPool.Get<GameLog.AvataSelectInfo>().AllocTyped();
        logData.cur_diamond = currentCurrency.diamonds;
        logData.cur_coin = currentCurrency.coins;
        logData.cur_level = BackgroundDataManager.Instance.LastEnterLevelId;
        logData.sel_cloths = sel_cloths;
        logData.sel_haris = sel_hairs;
        logData.sel_adorns = sel_adorns;

        logData.cur_hairs = avata.hsowned;
        logData.cur_adorns = avata.asowned;
        logData.cur_cloths = avata.csowned;
        this.SendToServer(logData, "AvataSelect", true);
        Drarevex.ObjectPool.Get<GameLog.AvataSelectInfo>().Free(logData);
    }

    public void AvataWearRecord(int cur_cloth, int cur_hair, List<int> cur_adorns)
    {
        var currentCurrency = StorageManager.Instance.GetStorage().currency;
        var logData = Drarevex.ObjectPool.Get<GameLog.AvatWearInfo>().AllocTyped();
        logData.cur_diamond = currentCurrency.diamonds;
        logData.cur_coin = currentCurrency.coins;
        logData.cur_level = BackgroundDataManager.Instance.LastEnterLevelId;
        logData.cur_cloth = cur_cloth;
        logData.cur_hair = cur_hair;
        logData.cur_adorns = cur_adorns;
        this.SendToServer(logData, "AvataWear", true);
        Drarevex.ObjectPool.Get<GameLog.AvatWearInfo>().Free(logData);
    }

    /// <summary>
    /// For PAGE_AD_READY the times argument becomes readyTimes and place is ignored; any other page
    /// records place as placement and ignores times.
    /// </summary>
    public void RewardAdRecord(AdPage page, string place, int times = 0)
    {
        var logData = Drarevex.ObjectPool.Get<GameLog.AdInfo>().AllocTyped();
        logData.cur_page = (int)page;
        if (page == AdPage.PAGE_AD_READY)
        {
            logData.readyTimes = times;
        }
        else
        {
            logData.placement = place;
        }
        this.SendToServer(logData, "adInfo", true);
        Drarevex.ObjectPool.Get<GameLog.AdInfo>().Free(logData);
    }

    /// <summary>
    /// Sent without flush, so it waits for the next flushing record.
    /// </summary>
    public void EnergyExchangeRecord(string action, int count)
    {
        var log = Drarevex.ObjectPool.Get<GameLog.EnergyExchangeInfo>().AllocTyped();
        log.action = action;
        log.involvedFriendCount = count;
        this.SendToServer(log, "EnergyExchange");
        Drarevex.ObjectPool.Get<GameLog.EnergyExchangeInfo>().Free(log);
    }

    /// <summary>
    /// AdRecord queues without flushing and RewardAdRecord flushes, so both statistics records go
    /// into the same envelope. The counters are passed as they are and not reset here.
    /// </summary>
    public void AdInfo()
    {
        AdRecord(AdPage.PAGE_AD_STATISTIC, string.Empty, 0, m_AdRequests, m_AdImpression);
        RewardAdRecord(AdPage.PAGE_REWARD_AD_STATISTIC, string.Empty, m_RewardAdReadyTimes);
    }

    /// <summary>
    /// channel is set only when non-empty, and each non-null count list becomes entries whose place
    /// is the list index. Example: request [3, 0, 5] gives req entries (place 0, times 3), (1, 0),
    /// (2, 5); a null list leaves req or imp unassigned. Queued without flushing.
    /// </summary>
    public void AdRecord(AdPage page, string channel, int place, List<int> request = null, List<int> impression = null)
    {
        var logData = Drarevex.ObjectPool.Get<GameLog.AdInfo>().AllocTyped();
        logData.cur_page = (int)page;
        if (!string.IsNullOrEmpty(channel))
        {
            logData.channel = channel;
        }
        logData.location = place;
        if (request != null)
        {
            logData.req = new List<GameLog.AdInfo.Req>();
            for (int i = 0; i < request.Count; ++i)
            {
                var log = new GameLog.AdInfo.Req();
                log.place = i;
                log.times = request[i];
                logData.req.Add(log);
            }
        }

        if (impression != null)
        {
            logData.imp = new List<GameLog.AdInfo.Imp>();
            for (int i = 0; i < impression.Count; ++i)
            {
                var log = new GameLog.AdInfo.Imp();
                log.place = i;
                log.times = impression[i];
                logData.imp.Add(log);
            }
        }
        this.SendToServer(logData, "adInfo");
        Drarevex.ObjectPool.Get<GameLog.AdInfo>().Free(logData);
    }

    public void LikeUsRecord(string action)
    {
        var log = Drarevex.ObjectPool.Get<GameLog.LikeUsInfo>().AllocTyped();
        log.action = action;
        this.SendToServer(log, "LikeUs");
        Drarevex.ObjectPool.Get<GameLog.LikeUsInfo>().Free(log);
    }

    /// <summary>
    /// A null or empty props list logs nothing; otherwise each prop becomes an item with its id and
    /// amount, and the event is queued without flushing.
    /// </summary>
    public void DailyBonusRecord(int days, List<Props> propsList)
    {
        if (propsList == null || propsList.Count == 0)
        {
            return;
        }
        var logData = Drarevex.ObjectPool.Get<GameLog.DailyBonusInfo>().AllocTyped();
        logData.days = days;
        logData.items = new List<GameLog.DailyBonusInfo.Item>();
        for (int i = 0; i < propsList.Count; ++i)
        {
            var item = new GameLog.DailyBonusInfo.Item{itemId = propsList[i].id, count = propsList[i].amount};
            logData.items.Add(item);
        }
        this.SendToServer(logData, "NewDailyBonus");
        Drarevex.ObjectPool.Get<GameLog.DailyBonusInfo>().Free(logData);
    }

    /// <summary>
    /// Only events whose CreateChannelEvent returns a name, LoginLog and PurchaseLog here, are also
    /// tracked through the SDK data-stat service, with a timestamp in seconds and the same JSON
    /// queued for the log server.
    /// </summary>
    void SentToChannel(GameLog.EventLog log, string logStr)
    {
        var eventName = log.CreateChannelEvent();
        if (!string.IsNullOrEmpty(eventName))
        {
            Drarevex.SDK.GetInstance().dataStatService.TrackEvent(eventName, Utils.TotalSeconds(), logStr);
        }
    }

    /// <summary>
    /// ToJson runs first so the common fields are filled before the JSON goes to both the channel
    /// and the server copy. Every event is held; only a flushing call moves all held events,
    /// including earlier unflushed ones, into one envelope on SendList.
    /// </summary>
    void SendToServer(GameLog.EventLog log, string type, bool flush = false)
    {
        var logStr = log.ToJson(type);
        SentToChannel(log, logStr);

        // Doubled braces are literal braces in string.Format; e.g. type "ErrorInfo" gives
        // {"type":"ErrorInfo","value":{...}}.
        string obj = string.Format("{{\"type\":\"{0}\",\"value\":{1}}}", type, logStr);

        m_AllLogToSend.Add(obj);

        // Non-flushing calls stop here, leaving the event held.
        if (m_AllLogToSend.Count == 0 || !flush)
        {
            return;
        }

        // Joins the held events with commas and no leading comma: held A, B, C give A,B,C.
        string alllog = string.Empty;
        bool bFirst = false;
        foreach (var logger in m_AllLogToSend)
        {
            if (bFirst)
            {
                alllog += ",";
            }
            alllog += logger;
            bFirst = true;
        }

        // Wraps the joined events with Config.LogProjName, e.g.
        // {"content":{"projName":"P","actions":[A,B,C]}}.
        string output = string.Format("{{\"content\":{{\"projName\":\"{0}\",\"actions\":[{1}]}}}}", Config.LogProjName, alllog);
        Debug.LogFormat("Log Send : {0}", output);
        // Cleared after the envelope is built so each held event goes into exactly one envelope.
        m_AllLogToSend.Clear();
        SendList.Add(output);
    }

    /// <summary>
    /// Countdown in seconds until the next post may go out.
    /// </summary>
    private float sendTimes = 0;
    private List<string> SendList = new List<string>();
    private float SendInterval = 1f;

    /// <summary>
    /// Posts at most one SendList entry per SendInterval, counting down with Time.deltaTime, so
    /// time only advances on calls to Update. Example: with three batches queued and sendTimes at
    /// 0, the first posts at once and the others follow at least one second apart. An empty list
    /// resets sendTimes to 0, so the next batch posts on the first Update after it is queued.
    /// </summary>
    public void Update()
    {
        if (SendList.Count > 0)
        {
            sendTimes -= Time.deltaTime;

            if (sendTimes <= 0)
            {
                sendTimes = SendInterval;
                _Send(SendList.Dequeue());
            }
        }
        else
        {
            sendTimes = 0;
        }
    }

    /// <summary>
    /// Posts the batch's UTF-8 bytes as a raw JSON body to the log server URL; a
    /// DownloadHandlerBuffer takes the response, and SendWebRequest starts the transfer without
    /// this method waiting for it.
    /// </summary>
    private void _Send(string content)
    {
        UnityWebRequest request = null;
        byte[] bytes = Encoding.UTF8.GetBytes(content);
        request = new UnityWebRequest(Config.GetServerURL(ServerURLType.LOG_SERVER_URL), UnityWebRequest.kHttpVerbPOST);
        UploadHandlerRaw raw = new UploadHandlerRaw(bytes);
        request.uploadHandler = raw;
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        request.SendWebRequest();
    }
}
