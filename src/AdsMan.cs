/*
 * Schedules and gates interstitial and rewarded-video ads on top of the RentaRia ads object and
 * the Drarevex SDK. Init loads per-place settings from TableManager and subscribes to the SDK
 * callbacks. It then starts a coroutine that every ten seconds counts down shared cooldowns and
 * per-place timers, marks places ready and raises Check*AdsEvent so the UI can ask to show an ad.
 * Callers use ShowInterstitalAds, or CanShowRewardAds followed by ShowRewardAds. The callbacks
 * OnAdsReward and OnAdsPlayFinish record watch counts, restart timers and notify the game. Daily
 * show counts live in StorageManager and are cleared whenever the stored reset timestamp has
 * passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton: timers and flags live only in memory, while the daily counts are read back
/// from storage on each check.
/// </summary>
public class AdsMan : SingletonPersistent<AdsMan>
{
    #region event
    /// <summary>
    /// Applies the music mute that OnAdsPlayFinish requested, on the next frame. The flag is
    /// cleared first so each request mutes exactly once.
    /// </summary>
    void Update()
    {
        if (m_NeetChangeMusicMute)
        {
            m_NeetChangeMusicMute = false;
            SingletonPersistent<SoundManager>.Instance.SetMusicMute(true, false);
        }
    }
    #endregion

    #region member field

    /// <summary>
    /// Seconds left before another rewarded video may be offered, not a timestamp. ShowRewardAds
    /// sets it to m_GlobalInterval and LongUpdate counts it down.
    /// </summary>
    private long m_LastRewardShowTime = 0;
    /// <summary>
    /// Seconds of interstitial cooldown after a show, set from m_InterstitalMainInterval.
    /// CanShowInterstital refuses while it is above zero.
    /// </summary>
    private long m_LastInterstitalShowTime = 0;
    /// <summary>
    /// Seconds of interstitial block started by SetAdBackground. ShowRewardAds also starts it.
    /// </summary>
    private long m_LastBackgroundTime = 0;
 
    /// <summary>
    /// True from ShowRewardAds until OnAdsReward or OnAdsAvailabilityChange clears it. While true,
    /// both kinds of ad are blocked.
    /// </summary>
    private bool m_IsRewardShowing = false;
    /// <summary>
    /// Keeps the DoUpdate loop running while true.
    /// </summary>
    bool m_IsRunningUpdate = false;

    /// <summary>
    /// Time of the previous tick, used to measure the real seconds that elapse between ticks.
    /// </summary>
    private long m_LastUpdateTime = 0;
    /// <summary>
    /// Set at the start of Init, before LoadConfig, so the first LongUpdate already passes its
    /// guard; it also makes Init run only once.
    /// </summary>
    private bool m_Inited = false;

    private bool m_IsDebug = false;

    /// <summary>
    /// Set by OnAdsPlayFinish and consumed by Update.
    /// </summary>
    private bool m_NeetChangeMusicMute = false;

    /// <summary>
    /// Place id of the last interstitial shown, used for logging in OnAdsPlayFinish; -1 until the
    /// first show.
    /// </summary>
    private int m_CurrentShowInterstitalPlace = -1;

    #endregion

    #region configuration

    // 广告配置
    private int m_GlobalInterval = 120;

    // [插屏]广告配置
    private bool m_InterstitalMainShow = true;
    /// <summary>
    /// These defaults hold until LoadConfig finds a type 2 row. The total limit caps the sum of all
    /// interstitial counts for the day.
    /// </summary>
    private int m_InterstitalMainTotalLimit = 100;
    private int m_InterstitalMainLeveLimit = 105;
    private int m_InterstitalMainInterval = 100;
    /// <summary>
    /// Seconds; SetAdBackground copies this value into m_LastBackgroundTime.
    /// </summary>
    private int m_InterstitalMainBackgroundInterval = 60;
    
    // [激励视频]广告配置
    bool m_RewardMainShow = true;
    /// <summary>
    /// Level passed to Utils.IsPassLevel before any rewarded video is allowed.
    /// </summary>
    int m_RewardLevelLimit = 102;

    #endregion

    #region 广告设置

    /// <summary>
    /// Per-place settings and runtime timers keyed by placeId. LongUpdate and ResetAdSetting read
    /// keys 0 to Count-1, so the configured placeIds must form that range.
    /// </summary>
    Dictionary<int, AdsStruct> m_InterstitalAds = new Dictionary<int, AdsStruct>(); //key = GameInterstitialAdsPlace
    /// <summary>
    /// Same layout for rewarded-video places; these entries also carry the Bonus that is passed out
    /// in PlayRewardAdsEndEvent.
    /// </summary>
    Dictionary<int, AdsStruct> m_RewrdAds = new Dictionary<int, AdsStruct>(); //key = GameRewardVideoAdsPlace

    #endregion

    #region 配置

    /// <summary>
    /// Rebuilds all settings from the ad table. Rows of type 1, 2 and 4 set shared and master
    /// values; rows of type 3 and 5 then become per-place entries. The master rows are read first
    /// because each place's IsCanShow is ANDed with its master switch. For example, a master
    /// canShow of 0 makes every interstitial place unshowable whatever its own row says. The method
    /// ends by starting the update loop.
    /// </summary>
    void LoadConfig()
    {
        DebugLog("AdsMan.LoadConfig begin");

        // Clearing first lets the Add calls below succeed when config is reloaded. A placeId
        // repeated within the table still makes Dictionary.Add throw.
        m_InterstitalAds.Clear();
        m_RewrdAds.Clear();

        // 共用设置
        TableAdConfig globalconfig = TableManager.GetAdConfig(config => config.type == 1);
        // When a row is missing, the field keeps its default, e.g. a 120-second global interval.
        if (globalconfig != null)
        {
            m_GlobalInterval = globalconfig.showInterval;
        }
        // [插屏]广告设置
        TableAdConfig maininstitalconf = TableManager.GetAdConfig(config => config.type == 2);
        if (maininstitalconf != null)
        {
            m_InterstitalMainShow = maininstitalconf.canShow == 1;
            m_InterstitalMainTotalLimit = maininstitalconf.limitPerDay;
            m_InterstitalMainLeveLimit = maininstitalconf.levelLimit;
            m_InterstitalMainInterval = maininstitalconf.showInterval;
            m_InterstitalMainBackgroundInterval = maininstitalconf.backgroundInterval;
        }
        // [激励视频]广告设置
        TableAdConfig rewardmainconf = TableManager.GetAdConfig(config => config.type == 4);
        if (rewardmainconf != null)
        {
            m_RewardMainShow = rewardmainconf.canShow == 1;
            m_RewardLevelLimit = rewardmainconf.levelLimit;
        }

        List<TableAdConfig> configlist = TableManager.GetAdConfigList();
        for (int i = 0; i < configlist.Count; ++i)
        {
            TableAdConfig item = configlist[i];
            switch (item.type)
            {
                case 3: // GameInterstitialAdsPlace
                    {
                        AdsStruct institalad = new AdsStruct
                        {
                            IsCanShow = m_InterstitalMainShow && item.canShow == 1,
                            LimitPerDay = item.limitPerDay,
                            Interval = item.showInterval,
                            LevelLimit = item.levelLimit
                        };                        
                        m_InterstitalAds.Add(item.placeId, institalad);
                    }
                    break;
                case 5: // GameRewardVideoAdsPlace
                    {
                        AdsStruct rewardad = new AdsStruct
                        {
                            IsCanShow = m_RewardMainShow && item.canShow == 1,
                            LimitPerDay = item.limitPerDay,
                            Interval = item.showInterval,
                            LevelLimit = item.levelLimit,
                            Bonus = item.bonus
                        };
                        
                        m_RewrdAds.Add(item.placeId, rewardad);
                    }
                    break;
            }
        }

        DebugLog("AdsMan.LoadConfig end");

        StartUpdate();
    }

    /// <summary>
    /// Ticks once at once with dt 1, then starts the ten-second coroutine. LongUpdate does nothing
    /// unless Init has set m_Inited.
    /// </summary>
    void StartUpdate()
    {
        m_IsRunningUpdate = true;
        m_LastUpdateTime = Utils.TotalSeconds();
        LongUpdate(1);
        StartCoroutine(DoUpdate());
    }
    /// <summary>
    /// Ends DoUpdate by stopping every coroutine on this component, not just that one.
    /// </summary>
    void StopUpdate()
    {
        StopAllCoroutines();
    }
    /// <summary>
    /// WaitForSeconds only paces the loop. dt comes from the wall-clock difference, so a longer
    /// pause, e.g. 35 seconds, subtracts 35 from every timer. The cast truncates dt to whole
    /// seconds.
    /// </summary>
    IEnumerator DoUpdate()
    {
        while (m_IsRunningUpdate)
        {
            yield return new WaitForSeconds(10f);

            int dt = (int)(Utils.TotalSeconds() - m_LastUpdateTime);
            m_LastUpdateTime = Utils.TotalSeconds();

            LongUpdate(dt);
        }
    }
    /// <summary>
    /// Advances every countdown by dt seconds and promotes places to ready. The daily reset check
    /// runs first so the per-place counts read below belong to today. When the reward cooldown
    /// crosses zero, a CheckRewardAdsEvent lets the UI offer a video. Then, only if the matching
    /// global gate allows it, each place that is under its daily limit and enabled has its own
    /// timer lowered. Once that timer and the shared cooldowns are at zero, the place is marked
    /// ready.
    /// </summary>
    void LongUpdate(int dt)
    {
        if (!m_Inited)
        {
            return;
        }
        CheckResetAdCountTimeout();

        if (m_LastRewardShowTime > 0)
        {
            m_LastRewardShowTime -= dt;
            // Fires only on the tick that crosses zero. With 120 seconds and ten-second ticks, the
            // twelfth tick brings it to 0, and the outer check then stops further decrements.
            if (m_LastRewardShowTime <= 0)
            {
                // 到了激励视频广告时间，通知界面可以直接显示,解决某些非激励视频界面关闭时候需要播放激励视频广告的问题
                EventManager.Instance.Trigger<CheckRewardAdsEvent>().Data().TriggerInMainThread();
            }
            DebugLog("AdsMan.update m_LastRewardShowTime:{0}", m_LastRewardShowTime);
        }
        if (m_LastInterstitalShowTime > 0)
        {
            m_LastInterstitalShowTime -= dt;
            DebugLog("AdsMan.update m_LastInterstitalShowTime:{0}", m_LastInterstitalShowTime);
        }
        if (m_LastBackgroundTime > 0)
        {
            m_LastBackgroundTime -= dt;
            DebugLog("AdsMan.update m_LastBackgroundTime:{0}", m_LastBackgroundTime);
        }

        // interstital
        if (CanShowInterstital())
        {
            for (int i = 0; i < m_InterstitalAds.Count; ++i)
            {
                // AdsStruct must be a reference type, since other code assigns its members through
                // the dictionary indexer. Changes made to item here therefore persist in the
                // dictionary.
                AdsStruct item = m_InterstitalAds[i];
                int showedCount = GetShowInterstitalTimesByPlace(i);
                DebugLog("AdsMan.update interstitalAds:{0},showedCount:{1},maxCount:{2},isReady:{3},isClose:{4}", (GameInterstitialAdsPlace)i, showedCount, item.LimitPerDay, item.IsReady, !item.IsCanShow);

                if (showedCount >= item.LimitPerDay)
                {
                    // 已经展示过上限
                    continue;
                }
                if (!item.IsCanShow)
                {
                    // 此广告位不可展示
                    continue;
                }
                // A ready place keeps its timer unchanged; the timer restarts only when the place
                // is shown or reset.
                if (!item.IsReady && item.DeletaTime > 0)
                {
                    item.DeletaTime -= dt;
                    DebugLog("AdsMan.update interstitalAds:{0}, deltaTime:{1}", (GameInterstitialAdsPlace)i, item.DeletaTime);
                }
                // A place whose timer is 0, as after a daily reset, becomes ready on the first
                // tick that passes the gates. Becoming ready reloads DeletaTime with Interval, and
                // ready places are not decremented. So the event fires once per transition to
                // ready, unless Interval is zero or below.
                if (item.DeletaTime <= 0 && m_LastInterstitalShowTime <= 0 && m_LastBackgroundTime <= 0)
                {   
                    // 插屏广告心跳到，如果时间到了但不可以展示，也不再判断了，直接展示
                    DebugLog("AdsMan.update interstitalAds:{0} is ready", (GameInterstitialAdsPlace)i);
                    
                    item.IsReady = true;
                    item.DeletaTime = item.Interval;
                    // 通知界面可以直接显示
                    EventManager.Instance.Trigger<CheckInterstitalAdsEvent>().Data().TriggerInMainThread();
                }
            }
        }

        // 激励视频
        if (CanShowReward())
        {
            for (int i = 0; i < m_RewrdAds.Count; ++i)
            {
                AdsStruct item = m_RewrdAds[i];

                int showedCount = GetShowRewardTimesByPlace(i);
                DebugLog("AdsMan.update rewardAds:{0},showedCount:{1},maxCount:{2},isReady:{3},isClose:{4}", (GameRewardVideoAdsPlace)i, showedCount, item.LimitPerDay, item.IsReady, !item.IsCanShow);

                if (showedCount >= item.LimitPerDay)
                {
                    // 已经展示过上限
                    continue;
                }
                if (!item.IsCanShow)
                {
                    // 此广告位不可展示
                    continue;
                }
                if (!item.IsReady && item.DeletaTime > 0)
                {
                    item.DeletaTime -= dt;
                    DebugLog("AdsMan.update rewardAds:{0}, deltaTime:{1}", (GameRewardVideoAdsPlace)i, item.DeletaTime);
                }
                // Unlike interstitials, rewarded places ignore m_LastBackgroundTime here; only the
                // reward cooldown gates them.
                if (item.DeletaTime <= 0 && m_LastRewardShowTime <= 0)
                {
                    // 激励视频，如果时间到了但不可以展示，不再判断了，直接展示
                    DebugLog("AdsMan.update rewardAds:{0} is ready", (GameRewardVideoAdsPlace)i);
                
                    item.IsReady = true;
                    item.DeletaTime = item.Interval;
                    // 通知界面可以直接显示
                    EventManager.Instance.Trigger<CheckRewardAdsEvent>().Data().TriggerInMainThread();
                }
            }
        }

    }

    /// <summary>
    /// Runs once. The -= before each += keeps a handler from being attached twice if the SDK
    /// objects already hold it.
    /// </summary>
    public void Init()
    {
        if (m_Inited)
        {
            return;
        }
        m_Inited = true;

        LoadConfig();

        Singleton<RentaRia>.Instance.ads.onAdsReward -= OnAdsReward;
        Singleton<RentaRia>.Instance.ads.onAdsReward += OnAdsReward;
        Singleton<RentaRia>.Instance.ads.onAdsAvailabilityChange -= OnAdsAvailabilityChange;
        Singleton<RentaRia>.Instance.ads.onAdsAvailabilityChange += OnAdsAvailabilityChange;

        // SDK广告上传入口
        Drarevex.SDK.GetInstance().adsDispatcher.onAdsPlayFinish -= OnAdsPlayFinish;
        Drarevex.SDK.GetInstance().adsDispatcher.onAdsPlayFinish += OnAdsPlayFinish;
    }

    long GetAdResetTime()
    {
        // Time, in the units of Utils.TotalSeconds, at which today's counts expire; GetLeftTime
        // compares it with now.
        return SingletonPersistent<StorageManager>.Instance.GetStorage().ad.adResetTime;
    }
    void SetAdResetTime(long time)
    {
        SingletonPersistent<StorageManager>.Instance.GetStorage().ad.adResetTime = time;
    }

    /// <summary>
    /// Called before every read or write of a count, so counts from a past day are never used. A
    /// past timestamp gives a left time at or below zero and triggers the reset; e.g. a stored 1000
    /// against a current 2000 gives -1000.
    /// </summary>
    void CheckResetAdCountTimeout()
    {
        long time = GetLeftTime(GetAdResetTime());
        if (time <= 0)
        {// 每日的广告次数清空
            ResetAdSetting();
        }
    }
    long GetLeftTime(long time)
    {
        return time - Utils.TotalSeconds();
    }

    /// <summary>
    /// Clears the stored counts for both kinds and sets the next reset to
    /// Utils.GetTomorrowTimestamp. It also returns every place to not-ready with a zero timer, so
    /// each can become ready on the next LongUpdate.
    /// </summary>
    void ResetAdSetting()
    {
        DebugLog("AdsMan ResetAdSetting");

        // interstitial
        SingletonPersistent<StorageManager>.Instance.ResetInterstitalAdCount();
        // reward
        SingletonPersistent<StorageManager>.Instance.ResetRewardAdCount();

        SetAdResetTime(Utils.GetTomorrowTimestamp());

        if (Singleton<LogMan>.Instance.m_AdRequests != null)
        {
            Singleton<LogMan>.Instance.m_AdRequests.Clear();
        }
        else
        {
            Singleton<LogMan>.Instance.m_AdRequests = new List<int>();
        }

        // m_AdRequests gets one zero per interstitial place here, so ShowInterstitalAds can
        // increment it by place id.
        for (int i = 0; i < m_InterstitalAds.Count; ++i)
        {
            AdsStruct ad = m_InterstitalAds[i];
            ad.IsReady = false;
            ad.DeletaTime = 0;

            Singleton<LogMan>.Instance.m_AdRequests.Add(0);
        }
        

        for (int i = 0; i < m_RewrdAds.Count; ++i)
        {
            AdsStruct ad = m_RewrdAds[i];
            ad.IsReady = false;
            ad.DeletaTime = 0;
        }
    }

    bool CanShowByLevelLimit(int levelLimit)
    {
        return Utils.IsPassLevel(levelLimit, true);
    }

    #region GameInterstitialAdsPlace public function
    /// <summary>
    /// Blocks interstitials for m_InterstitalMainBackgroundInterval seconds; ShowRewardAds calls
    /// this too.
    /// </summary>
    public void SetAdBackground()
    {
        m_LastBackgroundTime = m_InterstitalMainBackgroundInterval;
    }

    #endregion

    #region GameInterstitialAdsPlace private function
    /// <summary>
    /// Global interstitial gate, checked in this order: master switch, purchase state, level,
    /// today's total against the daily cap, a rewarded video in progress, then both cooldowns. The
    /// first failing check returns false and skips the rest.
    /// </summary>
    bool CanShowInterstital()
    {
        if (!m_InterstitalMainShow)
        {
            DebugLog("AdsMan.CanShowInterstital m_InterstitalMainShow is false");
            return false;
        }
        if (SingletonPersistent<StorageManager>.Instance.IsPurchaged())
        {
            DebugLog("AdsMan.CanShowInterstital IsPurchaged");
            return false;
        }
        if (!CanShowByLevelLimit(m_InterstitalMainLeveLimit))
        {
            return false;
        }

        if (GetShowInterstitalTimes() >= m_InterstitalMainTotalLimit)
        {
            DebugLog("AdsMan.CanShowInterstital m_InterstitalMainTotalLimit");
            return false;
        }
        if (m_IsRewardShowing)
        {
            DebugLog("AdsMan.CanShowInterstital m_IsRewardShowing:{0}", m_IsRewardShowing);
            return false;
        }
        if (m_LastInterstitalShowTime > 0)
        {
            DebugLog("AdsMan.CanShowInterstital m_LastInterstitalShowTime : {0}", m_LastInterstitalShowTime);
            return false;
        }
        if (m_LastBackgroundTime > 0)
        {
            DebugLog("AdsMan.CanShowInterstital m_LastBackgroundTime : {0}", m_LastBackgroundTime);
            return false;
        }

        return true;
    }

    // 今日展示总时长
    int GetShowInterstitalTimes()
    {
        // Sums the stored counts over all interstitial places; a null array counts as zero shows.
        CheckResetAdCountTimeout();

        int time = 0;
        StorageAdItem[] items = SingletonPersistent<StorageManager>.Instance.GetStorage().ad.adCount;
        if (items != null)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                time += items[i].time;
            }
        }
        return time;
    }

    // 今日展示每个广告的时长
    int GetShowInterstitalTimesByPlace(int place)
    {
        // Returns the count of the first stored entry whose id matches place, or 0 if no entry
        // matches.
        CheckResetAdCountTimeout();

        int time = 0;
        StorageAdItem[] items = SingletonPersistent<StorageManager>.Instance.GetStorage().ad.adCount;
        if (items != null)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                if (items[i].id == place)
                {
                    time = items[i].time;
                    break;
                }
            }
        }
        return time;
    }

    void AddInterstitalWatchTimes(int place)
    {
        // The reset check runs first so the increment lands in today's counts.
        CheckResetAdCountTimeout();
        SingletonPersistent<StorageManager>.Instance.AddInterstitalAdCount(place);
    }   

    /// <summary>
    /// 展示插屏广告
    /// </summary>
    public void ShowInterstitalAds(GameInterstitialAdsPlace place)
    {
        // Shows an ad only when the global gate, the place's ready flag and the SDK check all
        // pass. On success it starts the shared cooldown, counts the show and remembers the place
        // for OnAdsPlayFinish. It also un-readies the place and reloads its timer before asking
        // the SDK to play type 1.
        if(!m_Inited)
        {
            return;
        }

        if (!IsSdkAdsVaild())
        {
            return;
        }
        bool bInter = CanShowInterstital();
        // Indexing by place throws KeyNotFoundException if LoadConfig had no row for that place.
        bool bReady = m_InterstitalAds[(int)place].IsReady;
        bool bSdk = CanSdkShowAds(place);
        DebugLog("AdsMan.CanShowInterstitalAds place:{0},canShow:{1},isReady:{2},can Sdk:{3}", place, bInter.ToString(), bReady.ToString(), bSdk.ToString());
        if (bSdk && bInter && bReady)
        {
			m_LastInterstitalShowTime = m_InterstitalMainInterval;
            DebugLog("AdsMan.CanShowInterstitalAds show Interstital at place:{0}", place);

            int placeId = (int)place;
            AddInterstitalWatchTimes(placeId);
            m_CurrentShowInterstitalPlace = placeId;
            m_InterstitalAds[placeId].IsReady = false;
            m_InterstitalAds[placeId].DeletaTime = m_InterstitalAds[placeId].Interval;
            DebugLog("AdsMan.CanShowInterstitalAds,place:{0} interstital show times:{1}", place, GetShowInterstitalTimesByPlace(placeId));
            // 上报
            List<int> adRequests = Singleton<LogMan>.Instance.m_AdRequests;
            // Bounds check, because ResetAdSetting sizes m_AdRequests by the configured place
            // count and it can be shorter than the enum.
            if (adRequests != null && placeId >= 0 && placeId < adRequests.Count)
            {
                adRequests[placeId] += 1;
            }

            Singleton<RentaRia>.Instance.ads.PlayAdsForPlace(1, place.ToString(), null);
        }
    }
    #endregion

    #region GameRewardVideoAdsPlace private function

    /// <summary>
    /// Global rewarded gate: master switch, level, no video already in progress, and the reward
    /// cooldown at zero. Unlike the interstitial gate, it checks neither purchase state nor a daily
    /// total.
    /// </summary>
    bool CanShowReward()
    {
        if (!m_RewardMainShow)
        {
            DebugLog("AdsMan.CanShowReward m_RewardMainShow is false");
            return false;
        }
        if (!CanShowByLevelLimit(m_RewardLevelLimit))
        {
            return false;
        }
        if (m_IsRewardShowing)
        {
            DebugLog("AdsMan.CanShowReward m_IsRewardShowing");
            return false;
        }
        if (m_LastRewardShowTime > 0)
        {
            DebugLog("AdsMan.CanShowReward m_LastRewardShowTime : {0}", m_LastRewardShowTime);
            return false;
        }
        return true;
    }

    // 今日观看激励视频总时长
    int GetShowRewardTimes()
    {
        // Sums the stored rewarded counts over all places; a null array counts as zero.
        CheckResetAdCountTimeout();

        int time = 0;
        StorageAdItem[] items = SingletonPersistent<StorageManager>.Instance.GetStorage().ad.rewardCount;
        if (items != null)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                time += items[i].time;
            }
        }
        return time;
    }

    int GetShowRewardTimesByPlace(int place)
    {
        // Returns the stored rewarded count of the first entry matching place, or 0 if none
        // matches.
        CheckResetAdCountTimeout();

        int time = 0;
        StorageAdItem[] items = SingletonPersistent<StorageManager>.Instance.GetStorage().ad.rewardCount;
        if (items != null)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                if (items[i].id == place)
                {
                    time = items[i].time;
                    break;
                }
            }
        }
        return time;
    }

    void AddRewardWatchTimes(int place)
    {
        CheckResetAdCountTimeout();
        SingletonPersistent<StorageManager>.Instance.AddRewardAdCount(place);
    }

    public bool CanShowRewardAds(GameRewardVideoAdsPlace place)
    {
        // Returns true only when the reward gate, the place's ready flag and the SDK check for
        // type 2 all pass; it changes no cooldown or flag.
        if (!m_Inited)
        {
            return false;
        }

        if (!IsSdkAdsVaild())
        {
            return false;
        }

        bool bInter = CanShowReward();
        bool bReady = m_RewrdAds[(int)place].IsReady;
        bool bSdk = CanSdkShowAds(place);
        DebugLog("AdsMan.CanShowRewardAds place:{0},{1},canShow:{2},isReady:{3},canSdkShow:{4}", place, (int)place, bInter.ToString(), bReady.ToString(), bSdk.ToString());
        return (bSdk && bInter && bReady);
    }

    public void ShowRewardAds(GameRewardVideoAdsPlace place)
    {
        // Readiness is not rechecked here; CanShowRewardAds holds that test. This starts the
        // reward cooldown and the interstitial background block, and marks a video as showing
        // until a callback clears it. It then logs, plays the ad through the SDK and mutes the
        // music.
        if (!IsSdkAdsVaild())
        {
            return;
        }
        DebugLog("AdsMan.ShowRewardAds place:{0}", place.ToString());

        m_LastRewardShowTime = m_GlobalInterval;
        SetAdBackground();
        m_IsRewardShowing = true;

        Singleton<LogMan>.Instance.RewardAdRecord(AdPage.PAGE_REWARD_AD_SHOW_BEGIN, place.ToString(), 0);

        Singleton<RentaRia>.Instance.ads.PlayAdsForPlace(2, place.ToString(), null);
        SingletonPersistent<SoundManager>.Instance.SetMusicMute(true, true);
    }

    bool IsSdkAdsVaild()
    {
        // Every SDK call in this class goes through RentaRia's ads object, so a null ads object
        // turns the show requests into no-ops.
        return null != Singleton<RentaRia>.Instance.ads;
    }
    bool CanSdkShowAds(GameRewardVideoAdsPlace place)
    {
        return Singleton<RentaRia>.Instance.ads.CanPlayAdsForPlace(2, place.ToString());
    }

    /// <summary>
    /// The first argument selects the ad kind: 1 for interstitial and 2 for rewarded, everywhere in
    /// this class.
    /// </summary>
    bool CanSdkShowAds(GameInterstitialAdsPlace place)
    {
        return Singleton<RentaRia>.Instance.ads.CanPlayAdsForPlace(1, place.ToString());
    }

    public bool ShowAds(GameInterstitialAdsPlace place)
    {
        // Plays an interstitial directly, bypassing every gate, counter and timer above.
        return Singleton<RentaRia>.Instance.ads.PlayAdsForPlace(1, place.ToString(), null);
    }

    public bool GetInterstitialPlaceByString(string place, out GameInterstitialAdsPlace placeenum)
    {
        // Matches place against the names of enum values 0 to 2. On no match, placeenum stays
        // Count and the method returns false.
        placeenum = GameInterstitialAdsPlace.Count;
        for (int i = 0; i < 3; ++i)
        {
            GameInterstitialAdsPlace eplace = (GameInterstitialAdsPlace)i;
            if (eplace.ToString() == place)
            {
                placeenum = eplace;
                return true;
            }
        }
        return false;
    }
    public bool GetRewardVideoPlaceByString(string place, out GameRewardVideoAdsPlace placeenum)
    {
        // Same name lookup over rewarded enum values 0 to 4; on no match, Count and false.
        placeenum = GameRewardVideoAdsPlace.Count;
        for (int i = 0; i < 5; ++i)
        {
            GameRewardVideoAdsPlace eplace = (GameRewardVideoAdsPlace)i;
            if (eplace.ToString() == place)
            {
                placeenum = eplace;
                return true;
            }
        }
        return false;
    }

    #endregion
    #endregion

    #region 回调
    /// <summary>
    /// Reward callback from the ads object. If the place string names a rewarded place, it restarts
    /// that place's timer, clears the showing flag, counts the view and logs it. It then raises the
    /// end event with the place's Bonus, a readiness recheck and a watchAd task event. A string
    /// naming an interstitial place is only logged, and an unknown string does nothing.
    /// </summary>
    void OnAdsReward(String placestr, string context)
    {
        GameRewardVideoAdsPlace qplace;
        if (GetRewardVideoPlaceByString(placestr, out qplace))
        {
            DebugLog("AdsMan.OnAdsReward,place:{0}", qplace.ToString());

            int place = (int)qplace;
            m_RewrdAds[place].IsReady = false;
            m_RewrdAds[place].DeletaTime = m_RewrdAds[place].Interval;

            m_IsRewardShowing = false;

            AddRewardWatchTimes(place);
            DebugLog("AdsMan.OnAdsReward,place:{0} show times:{1}", qplace, GetShowRewardTimesByPlace(place));
            Singleton<LogMan>.Instance.RewardAdRecord(AdPage.PAGE_REWARD_AD_SHOW, qplace.ToString(), 0);

            EventManager.Instance.Trigger<PlayRewardAdsEndEvent>().Data(qplace, m_RewrdAds[place].Bonus).TriggerInMainThread();

            EventManager.Instance.Trigger<CheckRewardAdsEvent>().Data().TriggerInMainThread();

			EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.watchAd, 1, -1, -1).TriggerInMainThread();
        }
        GameInterstitialAdsPlace iplace;
        if (GetInterstitialPlaceByString(placestr, out iplace))
        {
            DebugLog("AdsMan.OnAdsReward,place:{0}", iplace.ToString());
        }
    }
    
    void OnAdsAvailabilityChange(int type, bool availability)
    {
        // Any availability change clears the showing flag, so a video that ends without a reward
        // stops blocking both kinds, and the UI is asked to recheck.
        m_IsRewardShowing = false;
        DebugLog("AdsMan: OnAdsAvailabilityChange type:{0},ability:{1}", type, availability.ToString());

        EventManager.Instance.Trigger<CheckRewardAdsEvent>().Data().TriggerInMainThread();
    }
    public void OnAdsPlayFinish(Drarevex.PluginStructs.AdsUnitDefine adsDefine, string context, Drarevex.PluginStructs.SDKError error)
    {
        // Runs for every finished play. When the error is null and the type is 1, it logs the
        // interstitial close and impression against m_CurrentShowInterstitalPlace. In every case
        // the mute is deferred to Update and CheckAdsFinishEvent is raised.
        string err = (null == error) ? "null" : error.errmsg;
        DebugLog("AdsMan.OnAdsPlayFinish err:{0},pluginId:{1}", err, adsDefine.pluginId);
        if (null == error)
        {
            DebugLog("AdsMan.OnAdsPlayFinish type:{0}", adsDefine.type);

            // GameInterstitialAds Finished
            if (adsDefine.type == 1)
            {
                Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CLOSE_AD, string.Empty, string.Empty, string.Empty);
                if (Singleton<LogMan>.Instance.m_AdImpression.Contains(m_CurrentShowInterstitalPlace))
                {
                    Singleton<LogMan>.Instance.m_AdImpression[m_CurrentShowInterstitalPlace] += 1;
                }
                Singleton<LogMan>.Instance.AdRecord(AdPage.PAGE_AD_SHOW, adsDefine.pluginId, m_CurrentShowInterstitalPlace, null, null);
            }
        }
        m_NeetChangeMusicMute = true;
        EventManager.Instance.Trigger<CheckAdsFinishEvent>().Data().TriggerInMainThread();
    }
    #endregion

    #region internal
    void DebugLog(string str, params object[] args)
    {
        // Formatting and output happen only while LogState is on.
        if (m_IsDebug)
        {
            Debug.LogFormat(str, args);
        }
    }
    #endregion

    #region property
    /// <summary>
    /// Turns DebugLog output on or off at runtime.
    /// </summary>
    public bool LogState { get { return m_IsDebug; } set { m_IsDebug = value; } }
    #endregion
}
