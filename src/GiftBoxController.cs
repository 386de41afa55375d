/*
 * Runs a gift inbox popup. Opening it fetches the gifts addressed to the player and fills a
 * recycling list view. Friend names come from the social layer, and sender levels come from a
 * profile request. Tapping an item arrives through OnAcceptSend, which calls ClaimGifts. The claim
 * response grants rewards and counts toward a per-day energy counter kept in persistent storage.
 * It also queues senders of energy gifts in m_FriendsToSend. Closing the popup while that queue is
 * non-empty runs GetGiftsFrom and SendGifts to return energy. The window then closes through
 * NeedDelayClose once that chain ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using Drarevex;
using Drarevex.PluginStructs;

public class GiftBoxController : UIPopWindow
{
    public LoopListView2 m_ScrollView = null;
    public GiftBoxItem m_PrefabItem = null;

    /// <summary>
    /// m_AllGiftDatas is the full server list and is never filtered. m_ShowGiftDatas is the copy
    /// the list view draws, and removals only touch this copy.
    /// </summary>
    private List<GiftData> m_AllGiftDatas = new List<GiftData>();
    private List<GiftData> m_ShowGiftDatas = new List<GiftData>();
    /// <summary>
    /// Facebook ids of senders to gift back when the window closes. It is filled by ClaimGifts and
    /// thinned by GetGiftsFrom.
    /// </summary>
    private List<string> m_FriendsToSend = new List<string>();
    private Dictionary<int, int> m_GiftHistroy = new Dictionary<int, int>();
    private Dictionary<string, FacebookProfileData> m_ProfileByFacebookId = new Dictionary<string, FacebookProfileData>();

	/// <summary>
	/// Ids of tapped status-0 gifts that wait for the claim response. ClaimGifts uses this list to
	/// play the item's reward effect instead of granting the reward in bulk.
	/// </summary>
	private List<string> m_ReceiveList = new List<string>();
    private List<string> m_GiftToReceive = new List<string>();
    /// <summary>
    /// Set only by OnBtnClose. NeedDelayClose closes the window only while this is true, so the
    /// send chain started from ClaimGifts does not close the window.
    /// </summary>
    private bool m_NeedDelayClose = false;


    [HideInInspector]
    public Dictionary<string, Sprite> m_IconCache = new Dictionary<string, Sprite>();

    /// <summary>
    /// Starts the list with the current count, which is zero on first open. The list is resized
    /// once the gift request returns. The stored daily claim counter recC is reset when its last
    /// claim time recDt falls on a different day than the server time.
    /// </summary>
    protected override void OnOpened(System.Object arg)
    {
        base.OnOpened(arg);

        m_ScrollView.InitListView(m_ShowGiftDatas.Count, OnGetItemByIndex);

        GetGiftTo();

        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        StorageGift storageGift = storage.gift;

        if (!Utils.IsSameDayByMillSeconds(storageGift.recDt, Singleton<NetworkManager>.Instance.serverTime))
        {
            storageGift.recC = 0;
        }
    }

    /// <summary>
    /// If any sender is queued for return energy, closing is deferred until the send chain
    /// finishes. The change event still fires at once, carrying whether any gifts are still shown.
    /// </summary>
    protected override void OnBtnClose()
    {
        if (m_FriendsToSend.Count > 0)
        {
            m_NeedDelayClose = true;
            GetGiftsFrom();
        }
        else
        {
            base.OnBtnClose();
        }

        EventManager.Instance.Trigger<GiftBoxChangeEvent>().Data(m_ShowGiftDatas.Count > 0).Trigger();
    }

    private void OnDestroy()
    {
        m_IconCache.Clear();
    }

    private void NeedDelayClose()
    {
        if (m_NeedDelayClose)
        {
            m_NeedDelayClose = false;
            base.OnBtnClose();
        }
    }

    /// <summary>
    /// List view callback. Negative indices yield no item. Every other index reuses a pooled
    /// "items" row and rebinds it through GiftBoxItem.Refresh, because rows are recycled across
    /// indices.
    /// </summary>
    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }

        LoopListViewItem2 item = listView.NewListViewItem("items");
        GiftBoxItem gbItem = item.GetComponent<GiftBoxItem>();
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
        }

        gbItem.Refresh(m_ShowGiftDatas[index], this);
        return item;
    }

    /// <summary>
    /// Pass false after removing a single gift so the scroll position is kept.
    /// </summary>
    void RefreshScrollview(bool resetPos = true)
    {
        m_ScrollView.SetListItemCount(m_ShowGiftDatas.Count, resetPos);
    }

    /// <summary>
    /// On success, this replaces both gift lists with the server data. It then starts the
    /// friend-name refresh, which resizes the list view. Next it claims any ids returned by
    /// FilterFriendHelpGift silently. Last, it requests profiles for each distinct sender.
    /// </summary>
    void GetGiftTo()
    {
        C2SGetGiftTo msg = new C2SGetGiftTo();
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<NetworkManager>.Instance.Send(msg, 
            (S2CBaseProtocol response, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();

                S2CGetGiftTo s2c = response as S2CGetGiftTo;
                int errno = response.errno;
                if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    m_AllGiftDatas = s2c.data;
                    m_ShowGiftDatas = new List<GiftData>(m_AllGiftDatas);

                    List<string> acceptGetGiftIds = FilterFriendHelpGift(ref m_ShowGiftDatas);

                    RefreshFriends();
                    // The Contains check keeps each sender once. For example, senders A, A and B
                    // give the id list [A, B].
                    List<string> fbIds = new List<string>();
                    foreach (var gift in m_AllGiftDatas)
                    {
                        if (!fbIds.Contains(gift.from))
                        {
                            fbIds.Add(gift.from);
                        }
                    }

                    if (acceptGetGiftIds.Count > 0)
                    {
                        ClaimGifts(acceptGetGiftIds, true);
                    }

                    GetBasicProfileByFacebookIds(fbIds);
                }
            }
        , (long errorCode, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();
            });
    }

    /// <summary>
    /// isThorw true means the claim is fire-and-forget: the response only hides the indicator, and
    /// no rewards, counters or sends follow.
    /// </summary>
    void ClaimGifts(List<string> gifts, bool isThorw = false)
    {
        C2SClaimGifts msg = new C2SClaimGifts();
        msg.giftIds = gifts;
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<NetworkManager>.Instance.Send(msg, 
            (S2CBaseProtocol response, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();

                S2CClaimGifts s2c = response as S2CClaimGifts;
                int errno = response.errno;

                if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS && !isThorw)
                {
                    if (s2c.data == null)
                    {
                        return;
                    }

                    int energyAdd = 0;
                    int energyInvite = 0;
                    int friendHelpCoinsTotal = 0;
                    int exchangeCountSend = 0;
                    int exchangeCountAsk = 0;
                    int exchangeCountOther = 0;
                    // s2c.data maps gift id to claim success. Only successful ids whose gift is
                    // still shown are tallied.
                    foreach (KeyValuePair<string, bool> item in s2c.data)
                    {
                        string id = item.Key;
                        bool result = item.Value;
                        if (result)
                        {
                            GiftData gift = null;
                            int itemIndex = 0;
                            for (; itemIndex < m_ShowGiftDatas.Count; ++itemIndex)
                            {
                                GiftData g = m_ShowGiftDatas[itemIndex];
                                if (g._id == id)
                                {
                                    gift = g;
                                    break;
                                }
                            }
                            // invoked marks a gift the player tapped. Its reward was granted by
                            // PlayRecieve, so the energy and coin totals below skip it to avoid a
                            // double grant.
                            bool invoked = false;
                            if (gift != null)
                            {
                                foreach (string giftId in m_ReceiveList)
                                {
                                    if (giftId == gift._id)
                                    {
                                        invoked = true;
                                        // itemIndex was found before the removal below, so it
                                        // still points at this gift's row.
                                        LoopListViewItem2 item2 = m_ScrollView.GetShownItemByIndex(itemIndex);
                                        item2.GetComponent<GiftBoxItem>().PlayRecieve();

                                        RemoveGiftById(giftId);
                                        m_ReceiveList.Remove(giftId);
                                        RefreshScrollview(false);
                                        break;
                                    }
                                }

                                // Each claimed status-0 energy gift counts toward the daily
                                // counter. Only untapped ones count toward energy granted here.
                                if (NeedAddEnergy(gift))
                                {
                                    energyAdd += 1;
                                    if (!invoked)
                                    {
                                        energyInvite += 1;
                                    }
                                }
                                if (NeedGiveEnergy(gift))
                                {
                                    // The lookup uses the unfiltered list, so the sender is still
                                    // found after the gift left the shown list.
                                    GiftData acceptGift = GetGiftById(gift._id);
                                    if (acceptGift != null)
                                    {
                                        if (!m_FriendsToSend.Contains(acceptGift.from))
                                        {
                                            m_FriendsToSend.Add(acceptGift.from);
                                        }
                                    }
                                }

                                // gift coin
                                if (gift.status == 0 && !invoked && gift.type == 1)
                                {
                                    friendHelpCoinsTotal += gift.content.amount;
                                }

                                // Type-0 gifts are split for logging: status 2 is a help request,
                                // ask true is a reply to a request, and anything else is a plain
                                // gift.
                                if (gift.type == 0)
                                {
                                    if (gift.status == 2)
                                    {
                                        exchangeCountAsk += 1;
                                    }
                                    else
                                    {
                                        if (gift.ask)
                                        {
                                            exchangeCountSend += 1;
                                        }
                                        else
                                        {
                                            exchangeCountOther += 1;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //energy
                    Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
                    StorageGift storageGift = storage.gift;
                    // The counter restarts on a new day. recDt is then stamped with the current
                    // server time.
                    int recDay = Utils.GetDayByMillSeconds(storageGift.recDt);
                    int nowDay = Utils.GetDayByMillSeconds(Singleton<NetworkManager>.Instance.serverTime);
                    if (recDay != nowDay)
                    {
                        storageGift.recC = 0;
                    }

                    storageGift.recDt = Singleton<NetworkManager>.Instance.serverTime;
                    // The counter is capped at friendHelpEnergyLimit. For example, with a limit of
                    // 5, recC of 4 and energyAdd of 3, energyAdd becomes 1 and recC ends at 5.
                    if (storageGift.recC + energyAdd > Singleton<Globals>.Instance.V.friendHelpEnergyLimit)
                    {
                        energyAdd = Singleton<Globals>.Instance.V.friendHelpEnergyLimit - storageGift.recC;
                    }

                    storageGift.recC += energyAdd;

                    if (energyInvite > 0)
                    {
                        Singleton<EnergyManager>.Instance.AddEnergy(energyInvite, "invite_friends");
                    }

                    if (friendHelpCoinsTotal > 0)
                    {
                        Singleton<CoinManager>.Instance.AddCoin(friendHelpCoinsTotal, "friend_help_payback");
                        EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.friendHelpCoins, friendHelpCoinsTotal).Trigger();
                    }

                    if (exchangeCountSend > 0)
                    {
                        Singleton<LogMan>.Instance.EnergyExchangeRecord("help_send", exchangeCountSend);
                    }

                    if (exchangeCountAsk > 0)
                    {
                        Singleton<LogMan>.Instance.EnergyExchangeRecord("ask_receive", exchangeCountAsk);
                    }

                    if (exchangeCountOther > 0)
                    {
                        Singleton<LogMan>.Instance.EnergyExchangeRecord("receive", exchangeCountOther);
                    }

                    // Starts the return-gift chain right after claiming. m_NeedDelayClose is
                    // normally false here, so the window stays open.
                    if (energyInvite > 0)
                        GetGiftsFrom();
                }

            }
        , (long errorCode, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();
            });
    }

    /// <summary>
    /// Fetches the gifts the player has sent, then removes from m_FriendsToSend anyone the player
    /// already gifted today. It messages the rest and sends gifts only to friends the messaging
    /// call reports as successful. Every ending path calls NeedDelayClose, including failures, so a
    /// deferred close is not left hanging.
    /// </summary>
    void GetGiftsFrom()
    {
        C2SGetGiftFrom msg = new C2SGetGiftFrom();
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<NetworkManager>.Instance.Send(msg, 
            (S2CBaseProtocol response, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();
                S2CGetGiftFrom s2c = response as S2CGetGiftFrom;
                int errno = response.errno;

                if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    List<GiftData> gifts = s2c.data;

                    for (int i = 0; i < gifts.Count; ++i)
                    {
                        GiftData gift = gifts[i];
                        // we invited in help beyond 24 hours,don't include friend to allow invite repeat until 24 hours
                        // this means friend can see that we ask for help, but we don't receive help reward in one day
                        if (gift.type == 0 &&
                                !gift.ask &&
                                gift.status != 2 &&
                                gift.status != 3)
                        {
                            // createdAt is an ISO time string turned into seconds. serverTime is
                            // in milliseconds, so each uses its own day conversion.
                            int createdAtDay = Utils.GetDayBySeconds(Utils.GetTimestampFromJSISOTime(gift.createdAt));
                            int nowDay = Utils.GetDayByMillSeconds(Singleton<NetworkManager>.Instance.serverTime);
                            if (nowDay == createdAtDay)
                            {
                                RemoveSendableFriend(gift.to);
                            }
                        }
                    }

                    int sendGiftCount = m_FriendsToSend.Count;

                    if (sendGiftCount > 0)
                    {
                        string message = JALDATIX.Slots3.L(EnumTextKey.ui_energy_send);
                        Singleton<SocialManager>.Instance.SendMessageToFriends(m_FriendsToSend, message, 
                            delegate(int ret, string[] successFriendIds)
                            {
                                if (ret == 0)
                                {
                                    SendGifts(new List<string>(successFriendIds));
                                }
                                else
                                {
                                    NeedDelayClose();
                                }
                            });
                    }
                    else
                    {
                        NeedDelayClose();
                    }
                }
                else
                {
                    NeedDelayClose();
                }
            }
        , (long errorCode, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();
                NeedDelayClose();
            });
    }

    /// <summary>
    /// Logs and fires the task event for the send before the request, so they are recorded even if
    /// the request fails. Both response paths end in NeedDelayClose.
    /// </summary>
    void SendGifts(List<string> ids)
    {
        Singleton<LogMan>.Instance.EnergyExchangeRecord("send", ids.Count);
        EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.presentEnergy, ids.Count).Trigger();

        C2SSendGifts msg = new C2SSendGifts();
        msg.targets = ids;
        msg.ask = false;
        msg.content = new SendGiftData();
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<NetworkManager>.Instance.Send(msg, 
            (S2CBaseProtocol response, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();
                S2CSendGifts s2c = response as S2CSendGifts;
                int errno = response.errno;
                if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {

                }

                NeedDelayClose();
            }
        , (long errorCode, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();
                NeedDelayClose();
            });
    }

    /// <summary>
    /// The profile query is passed as a JSON body, and its single route asks only for the player
    /// level. GiftBoxItem later reads that level as storage.currency._lv.
    /// </summary>
    void GetBasicProfileByFacebookIds(List<string> fbIds)
    {
        C2SGetProfileList msg = new C2SGetProfileList();
        GetFacebookProfile ps = new GetFacebookProfile();
        ps.facebookIds = fbIds;
        ps.routes = new List<string>();
        ps.routes.Add("storage.currency._lv");
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<NetworkManager>.Instance.Send(msg, 
            (S2CBaseProtocol response, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();

                S2CGetProfileList s2c = response as S2CGetProfileList;
                int errno = response.errno;
                if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    List<string> fbIds2 = new List<string>();

                    // Entries are upserted, so a repeated request overwrites older profile data
                    // instead of throwing on a duplicate key.
                    for (int i = 0; i < s2c.data.Count; ++i)
                    {
                        if (m_ProfileByFacebookId.ContainsKey(s2c.data[i].facebookId))
                        {
                            m_ProfileByFacebookId[s2c.data[i].facebookId] = s2c.data[i].data;
                        }
                        else
                        {
                            m_ProfileByFacebookId.Add(s2c.data[i].facebookId, s2c.data[i].data);
                        }

                        fbIds2.Add(s2c.data[i].facebookId);
                    }

                    // Redraws every shown row so the level labels pick up the new profiles.
                    RefreshItemByFacebookIdList(fbIds2);
                }
            }
        , (long errorCode, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();
            }, JsonUtility.ToJson(ps));
    }

    List<string> FilterFriendHelpGift(ref List<GiftData> gifts)
    {
        List<string> b = new List<string>();
        return b;
    }


    /// <summary>
    /// Called from GiftBoxItem. Taps on a gift already waiting for its claim response are ignored.
    /// Energy help gifts are blocked when energy is full, unless it is a help request (status 2).
    /// They are also blocked when today's counter has reached friendHelpEnergyLimit.
    /// </summary>
    public void OnAcceptSend(GiftData data)
    {
        if (m_ReceiveList.Contains(data._id))
        {
            return;
        }

        Storage storageData = SingletonPersistent<StorageManager>.Instance.GetStorage();
        StorageGift storageGift = storageData.gift;
        GiftType type = (GiftType)data.type;
        
        if (type == GiftType.FriendHelp)
        {
            StorageCurrency storageCurrency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
            if (data.status != 2 && storageCurrency.IsEnergyFull())
            {
                Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_energy_get_full, EnumTextKey.common_ok);
                return;
            }

            if (!Utils.IsSameDayByMillSeconds(storageGift.recDt, Singleton<NetworkManager>.Instance.serverTime))
            {
                storageGift.recC = 0;
            }

            if (storageGift.recC >= Singleton<Globals>.Instance.V.friendHelpEnergyLimit)
            {
                Singleton<UIManager>.Instance.ShowMsgBox(string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_friend_energy_get), Singleton<Globals>.Instance.V.friendHelpEnergyLimit), Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.common_ok));
                return;
            }
        }

        bool isAccept = false;

        for (int i = 0; i < m_ShowGiftDatas.Count; ++i)
        {
            GiftData g = m_ShowGiftDatas[i];
            if (g._id == data._id)
            {
                // A status-0 gift stays listed until the claim returns so its row can play the
                // reward effect. Any other status is removed at once and the list refreshed
                // without resetting scroll.
                isAccept = g.status == 0;
                if (isAccept)
                {
                    m_ReceiveList.Add(g._id);
                }
                else
                {
                    string giftId = g._id;
                    m_GiftToReceive.Push(giftId);
                    RemoveGiftById(giftId);
                }

                break;
            }
        }

        List<string> cids = new List<string>();
        cids.Add(data._id);
        ClaimGifts(cids);
        if (!isAccept)
        {
            RefreshScrollview(false);
        }
    }

    /// <summary>
    /// Returns 0 for a day with no recorded count.
    /// </summary>
    private int GetConutByDayInHistory(int day)
    {
        if (m_GiftHistroy.ContainsKey(day))
        {
            return m_GiftHistroy[day];
        }

        return 0;
    }

    private void AddCountInHistory(int day, int count)
    {
        if (m_GiftHistroy.ContainsKey(day))
        {
            m_GiftHistroy[day] += count;
        }
        else
        {
            m_GiftHistroy.Add(day, count);
        }
    }

    /// <summary>
    /// With friend permission, names are filled in from the friend list. Without it, the list is
    /// only resized, and gift names stay as received.
    /// </summary>
    void RefreshFriends()
    {
        Singleton<SocialManager>.Instance.HasPermission((int)(Permission.REQ_FRIEND), delegate (bool ret, string status)
        {
            if (ret)
            {
                RefreshFriendsList();
            }
            else
            {
                RefreshScrollview();
            }
        });
    }

    void RefreshFriendsList()
    {
        Singleton<SocialManager>.Instance.GetGameFriends(delegate(int ret, List<FriendInfo> list)
        {
            if (ret == 0)
            {
                // Each shown gift's sender is matched against friend user ids. Senders who are not
                // friends are labelled "Anonymous".
                for (int i = 0; i < m_ShowGiftDatas.Count; ++i)
                {
                    string fromId = m_ShowGiftDatas[i].from;
                    int index = list.FindIndex((FriendInfo item) => item.userId == fromId);
                    if (index >= 0)
                    {
                        m_ShowGiftDatas[i].name = list[index].userName;
                    }
                    else
                    {
                        m_ShowGiftDatas[i].name = "Anonymous";
                    }
                }
            }
            else
            {
                // When the friend list cannot be loaded, both lists are emptied, so nothing is
                // shown.
                m_AllGiftDatas.Clear();
                m_ShowGiftDatas.Clear();
            }

            RefreshScrollview();

            Singleton<UIManager>.Instance.HideIndicator();
        });
    }

    /// <summary>
    /// Removes only the first shown gift with that id. The full list keeps it.
    /// </summary>
    private void RemoveGiftById(string giftId)
    {
        for (int i = 0; i < m_ShowGiftDatas.Count; ++i)
        {
            if (m_ShowGiftDatas[i]._id == giftId)
            {
                m_ShowGiftDatas.RemoveAt(i);
                break;
            }
        }
    }

    private bool NeedAddEnergy(GiftData gift)
    {
        if (gift != null && gift.type == 0 && gift.status == 0)
        {
            return true;
        }

        return false;
    }

    private bool NeedGiveEnergy(GiftData gift)
    {
        if (gift != null && gift.type == 0 && gift.status == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Linear search of the full list. It returns null when no gift has the id.
    /// </summary>
    private GiftData GetGiftById(string id)
    {
        for (int i = 0; i < m_AllGiftDatas.Count; ++i)
        {
            if (m_AllGiftDatas[i]._id == id)
            {
                return m_AllGiftDatas[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Removes every occurrence of the id, so duplicates in the queue are all dropped.
    /// </summary>
    private void RemoveSendableFriend(string fbId)
    {
        m_FriendsToSend.RemoveAll((string item) => {return item == fbId;});
    }

    private void RefreshItemByFacebookIdList(List<string> list)
    {
        m_ScrollView.RefreshAllShownItem();
    }

    /// <summary>
    /// Returns null when no profile has loaded for the id yet. Callers must handle that, as
    /// GiftBoxItem does for the level text.
    /// </summary>
    public FacebookProfileData GetProfileByFacebookId(string id)
    {
        if (m_ProfileByFacebookId.ContainsKey(id))
        {
            return m_ProfileByFacebookId[id];
        }

        return null;
    }

    private List<GiftData> BuildTestGifts()
    {
        var t1 = new GiftData()
        {
            _id = "100000000000001_100000000000002_17535_0_0_true",
            updatedAt = "2018-01-04T04:11:31.733Z", 
            createdAt = "2018-01-04T04:11:31.733Z", 
            type = 0, 
            from = "100000000000003", 
            to = "100000000000002", 
            status = 0,
            expire = "2018-01-07T04:11:31.733Z", 
            ask = true, 
            __v = 0
        };

        var t2 = new GiftData()
        {
            _id = "100000000000001_100000000000002_17535_0_0_false",
            updatedAt = "2018-01-04T04:11:35.850Z", 
            createdAt = "2018-01-04T04:11:35.850Z", 
            type = 0, 
            from = "100000000000003", 
            to = "100000000000002", 
            status = 0,
            expire = "2018-01-07T04:11:35.849Z", 
            ask = false, 
            __v = 0
        };

        var all = new List<GiftData>();
        all.Add(t1);
        all.Add(t2);

        all.Add(t2);
        all.Add(t2);
        all.Add(t2);
        all.Add(t2);
        return all;
    }
}
