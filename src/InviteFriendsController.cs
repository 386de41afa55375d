/*
 * Runs the invite-friends window. OnOpened picks a mode from its argument and asks SocialManager
 * for a friend list. OnGetFriends rebuilds one toggle per friend, in the same order as m_Friends,
 * so m_Items[i] always belongs to m_Friends[i]. OnInvite collects the ticked ids. In invite mode
 * it closes the window after a successful invite. In gift mode it first sends a platform message,
 * then passes the friends it reached to SendGifts, which reports them to the server and closes the
 * window on reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Drarevex.PluginStructs;

// The invite-friends window: with no argument the invitable friends, ticked to be invited; with a FriendTableType
// the game friends, ticked to be sent energy (SendGift) or asked for it (AskGift).
public class InviteFriendsController : UIPopWindow
{
    public ScrollRect m_ScrollView;
    public Toggle m_PrefabItem;

    private bool m_IsGift = false;
    private FriendTableType m_TableType;
    private List<FriendInfo> m_Friends = new List<FriendInfo>();
    private List<Toggle> m_Items = new List<Toggle>();

    protected override void OnOpened(System.Object arg)
    {
        base.OnOpened(arg);

        // A boxed FriendTableType selects gift mode; any other argument, null included, opens the
        // invitable-friends list.
        if (arg is FriendTableType)
        {
            m_IsGift = true;
            m_TableType = (FriendTableType)arg;
            Singleton<SocialManager>.Instance.GetGameFriends(OnGetFriends);
        }
        else
        {
            Singleton<SocialManager>.Instance.GetInvitableFriends(OnGetFriends);
        }
    }

    void OnGetFriends(int ret, List<FriendInfo> list)
    {
        // The reply may arrive after the window was destroyed; Unity's overloaded == makes this
        // true then, and the UI is left alone.
        if (this == null)
        {
            return;
        }

        // A nonzero ret or a null list shows an empty window; the list is copied so the rows stay
        // matched to m_Items by index.
        m_Friends = (ret == 0 && list != null) ? new List<FriendInfo>(list) : new List<FriendInfo>();
        // Old rows are removed first so that a second reply doesn't add duplicate entries.
        GameObjectVisitor.RemoveAllChildren(m_ScrollView.content.gameObject);
        m_Items.Clear();
        for (int i = 0; i < m_Friends.Count; i++)
        {
            Toggle item = Instantiate(m_PrefabItem);
            item.gameObject.SetActive(true);
            // Parenting without keeping world position lets the scroll content's layout place each
            // row.
            item.transform.SetParent(m_ScrollView.content.transform, false);
            item.GetComponentInChildren<Text>().text = m_Friends[i].userName;
            m_Items.Add(item);
        }
    }

    // The button: the ticked friends are invited, or sent energy, or asked for it.
    public void OnInvite()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        List<string> ids = new List<string>();
        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i].isOn)
            {
                ids.Add(m_Friends[i].userId);
            }
        }

        // If nothing is ticked, no request is made and the window stays open.
        if (ids.Count == 0)
        {
            return;
        }

        if (!m_IsGift)
        {
            Singleton<SocialManager>.Instance.InviteFriends(ids, JALDATIX.Slots3.L(EnumTextKey.key_share_msg4),
                delegate(int ret, string[] successFriendIds)
                {
                    if (ret == 0)
                    {
                        Close();
                    }
                });
            return;
        }

        bool ask = m_TableType == FriendTableType.AskGift;
        string message = JALDATIX.Slots3.L(ask ? EnumTextKey.ui_mailbox_needhelp : EnumTextKey.ui_energy_send);
        Singleton<SocialManager>.Instance.SendMessageToFriends(ids, message,
            delegate(int ret, string[] successFriendIds)
            {
                if (ret == 0)
                {
                    // The server is told only about successFriendIds, so friends the platform
                    // message failed to reach get no gift record.
                    SendGifts(new List<string>(successFriendIds), ask);
                }
            });
    }

    void SendGifts(List<string> ids, bool ask)
    {
        // The log counts every friend reached, but only sending energy advances the presentEnergy
        // task.
        Singleton<LogMan>.Instance.EnergyExchangeRecord(ask ? "ask" : "send", ids.Count);
        if (!ask)
        {
            EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.presentEnergy, ids.Count).Trigger();
        }

        C2SSendGifts msg = new C2SSendGifts();
        msg.targets = ids;
        msg.ask = ask;
        msg.content = new SendGiftData();
        // The indicator is hidden on both success and error, but the window closes only on
        // success.
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<NetworkManager>.Instance.Send(msg,
            (S2CBaseProtocol response, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();
                Close();
            }
        , (long errorCode, string raw) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();
            });
    }
}
