/*
 * Drives a contact-support popup. On open it shows the player's ID, fetches the message history
 * from the server and shows it in a recycling list, and it lets the player send a new message with
 * an optional email. ComplainMsg holds one message as serialized from the server. Fetching,
 * sending and marking as read are chained: a successful send refetches, and a successful fetch
 * reloads the list and then tells the server the messages were read.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;

[Serializable]
public class ComplainMsg
{
    public string _id;
    public string updateAt;
    public string createdAt;
    public string user_message;
    public string reply_message;
    
    public string PT;
    public string email;
    
    public float IAP;
    
    public string LevelId;
    public string FBID;
    public string FBName;
    
    public string DeviceModule;
    public string OSVersion;
    public string CPU;
    public string MemorySize;
    
    /// <summary>
    /// 0 means the player wrote it, so user_message is shown with the right-hand prefab; any other
    /// value is a reply, shown with reply_message and the left-hand prefab.
    /// </summary>
    public int sourceType;
    public string _serverDate;
    public long _svrTs;
    public int PID;
    public int __v;
}

public class ContactUsController : UIPopWindow
{
    public InputField m_EmailInput;
    public InputField m_MsgInput;
    public Text m_MsgSize;
    public Text m_UserId;

    private string m_EmailStr = string.Empty;
    private List<ComplainMsg> m_MsgList = new List<ComplainMsg>();
    public LoopListView2 m_Slider;
    public ContactUsItemController m_Left;
    public ContactUsItemController m_Right;
    private List<ContactUsItemController> m_Items = new List<ContactUsItemController>();
    /// <summary>
    /// Used as the denominator of the character counter, e.g. 37 typed characters show "37/2000".
    /// </summary>
    private const int MAX_CONTENT_LENGTH = 2000;

    protected override void OnOpened(System.Object arg)
    {
        base.OnOpened(arg);
        // Shows the server player ID when it is nonzero, otherwise the device's OpenUDID, inside
        // the localized "User ID: {0}" format.
        m_UserId.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_setting_id, "User ID: {0}"), Singleton<NetworkManager>.Instance.playerId != 0 ? Singleton<NetworkManager>.Instance.playerId.ToString() : DeviceHelper.GetOpenUDID());
        SetMsgSize(0);
        // GetComplain refills m_MsgList and resizes the list view through ReloadScrollView when
        // the reply arrives; InitListView below only takes the count the list holds at this point.
        GetComplain();
        m_Slider.InitListView(
            m_MsgList.Count,
            OnGetItemByIndex
        );
    }

    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        // Out-of-range indexes and null entries yield null, so no item is built for them.
        if (index < 0 || index >= m_MsgList.Count)
        {
            return null;
        }
        ComplainMsg mData = m_MsgList[index];
        if (mData == null)
        {
            return null;
        }
        LoopListViewItem2 item = null;
        // Replies use the "items_left" prefab and the player's own messages (sourceType 0) use
        // "items_right".
        if (mData.sourceType != 0)
        {
            item = listView.NewListViewItem("items_left");
        }
        else
        {
            item = listView.NewListViewItem("items_right");
        }
        // Items are recycled by the list view, so Show is called every time to overwrite whatever
        // message the item showed before.
        ContactUsItemController itemScript = item.GetComponent<ContactUsItemController>();
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
        }
        //创建的时候初始化一些属性，只要设置一下数据就行了
        itemScript.Show(mData);
        return item;
    }
    public void OnInputMsgChanged()
    {
        SetMsgSize(m_MsgInput.text.Length);
    }

    private void SetMsgSize(int count)
    {
        m_MsgSize.text = string.Format("{0}/{1}", count, MAX_CONTENT_LENGTH);
    }

    public void OnInputEmailDone()
    {
        Regex regex = new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$");
        bool isMatch = regex.IsMatch(m_EmailInput.text);
        // An empty field is accepted and clears the remembered email; a non-empty invalid one is
        // wiped and an error box shown, leaving m_EmailStr at its previous value.
        if (isMatch || m_EmailInput.text == string.Empty)
        {
            m_EmailStr = m_EmailInput.text;
        }
        else
        {
            m_EmailInput.text = string.Empty;
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_contactus_email_err, EnumTextKey.common_ok, null, true, true);
        }
    }
    
    void ReloadScrollView()
    {
        m_Items.Clear();
        bool haveEmail = false;
        // The stored fbEmail is applied first, but an email found on one of the player's own
        // messages below overrides it.
        string saveEmail = SingletonPersistent<StorageManager>.Instance.GetStorage().basic.fbEmail;
        if (!string.IsNullOrEmpty(saveEmail))
        {
            m_EmailStr = saveEmail;
            m_EmailInput.text = m_EmailStr;
        }

        // Walks from the last index down and keeps only the first match, so the player message at
        // the highest index that carries an email wins; with emails at indexes 1 and 4, index 4 is
        // used.
        for (int i = m_MsgList.Count - 1; i >= 0; --i)
        {
            ComplainMsg msg = m_MsgList[i];
            if (msg.sourceType == 0 && !string.IsNullOrEmpty(msg.email) && !haveEmail)
            {
                m_EmailStr = m_MsgList[i].email;
                m_EmailInput.text = m_EmailStr;
                haveEmail = true;
            }
        }
        //show message list
        if (m_MsgList.Count > 0)
        {
            // The email search above runs on the server order; the list is then reversed for
            // display and the panel scrolls to its last index.
            m_MsgList.Reverse();
            m_Slider.SetListItemCount(m_MsgList.Count, false);
            m_Slider.RefreshAllShownItem();
            m_Slider.MovePanelToItemIndex(m_MsgList.Count - 1, 0);
        }
    }
    
    /// <summary>
    /// 获取Complain
    /// </summary>
    private void GetComplain()
    {
        C2SGetComplain protocol = new C2SGetComplain();
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<NetworkManager>.Instance.Send(protocol,
            (obj, response) =>
            {
                Debug.Log("C2SGetComplain: Net OnFinished.");
                Singleton<UIManager>.Instance.HideIndicator();
                S2CGetComplain allComplain = obj as S2CGetComplain;

                // Only a SUCCESS errno replaces the list; any other code is logged and the old
                // messages stay on screen.
                int error = allComplain.errno;
                if (error == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    m_MsgList.Clear();
                    m_MsgList = allComplain.data;
                    ReloadScrollView();
                    // Clearing the input here is what empties the field after a successful send,
                    // since OnSend refetches on success.
                    m_MsgInput.text = string.Empty;
                    Read();
                }
                else
                {
                    Debug.LogWarningFormat("S2CGetComplain: error. errno = {0}, msg = {1}", error, allComplain.errmsg);
                }
            },
            (arg1, arg2) =>
            {
                // Transport failures only log and hide the indicator; the list keeps its previous
                // contents.
                Debug.LogWarningFormat("C2SGetComplain: error. errno = {0}, msg = {1}", arg1, arg2);
                Singleton<UIManager>.Instance.HideIndicator();
            }, null, null, false);
    }

    /// <summary>
    /// Send message request
    /// </summary>
    public void OnSend()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        string message = m_MsgInput.text;
        if (string.IsNullOrEmpty(message))
        {
            // An empty message shows a hint box and sends nothing.
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_contactus_msg_tip, EnumTextKey.common_ok, null, true, true);
        }
        else
        {
            // When offline the send is dropped with no message box and no indicator.
            if (Singleton<LoginManager>.Instance.IsOffline())
            {
                return;
            }
            Singleton<UIManager>.Instance.ShowIndicator();
            var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
            // Bundles the message with the remembered email, total payment (0 when no currency
            // data is stored), last entered level and device details.
            C2SSendComplain protocol = new C2SSendComplain()
            {
                user_message = message,
                PT = DeviceHelper.GetPlatformString(),
                email = m_EmailStr,
                IAP = storage.currency != null ? storage.currency.TotalPaymentUS : 0,
                LevelId = Singleton<BackgroundDataManager>.Instance.LastEnterLevelId.ToString(),
                FBID = storage.basic.fbId,
                FBName = storage.basic.fbName,
                DeviceModule = DeviceHelper.GetDeviceModel(),
                OSVersion = DeviceHelper.GetOSVersion(),
                CPU = DeviceHelper.GetCPU(),
                MemorySize = DeviceHelper.GetTotalMemory()
            };
            
            Singleton<NetworkManager>.Instance.Send(protocol,
                (obj, response) =>
                {
                    Singleton<UIManager>.Instance.HideIndicator();
                    Debug.Log("C2SSendComplain: Net OnFinished.");
                    S2CSendComplain user = obj as S2CSendComplain;

                    int error = user.errno;
                    // On success the history is refetched, which also clears the input, and the
                    // counter resets to 0/2000; a non-success errno leaves the text in place
                    // without a message box.
                    if (error == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                    {
                        GetComplain();
                        SetMsgSize(0);
                    }
                },
                (arg1, arg2) =>
                {
                    Debug.LogWarningFormat("C2SSendComplain: error. errno = {0}, msg = {1}", arg1, arg2);
                    Singleton<UIManager>.Instance.HideIndicator();
                    // Transport failures keep the typed text and show a send-error box.
                    Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_contactus_send_err, EnumTextKey.common_ok, null, true, true);
                }, null, null, true
            );
        }
    }

    private void Read()
    {
        C2SReadComplain protocol = new C2SReadComplain();
        Singleton<NetworkManager>.Instance.Send(protocol,
            (obj, response) =>
            {
                Debug.Log("C2SReadComplain: Net OnFinished.");
                S2CReadComplain user = obj as S2CReadComplain;

                int error = user.errno;
                if (error == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    // Clears the unread flag and broadcasts ReadComplainEvent to any subscribers.
                    Singleton<BackgroundDataManager>.Instance.m_HasUnreadMessage = false;
                    EventManager.Instance.Trigger<ReadComplainEvent>().Data().Trigger();
                }
            },
            (arg1, arg2) =>
            {
                Debug.LogWarningFormat("C2SReadComplain: error. errno = {0}, msg = {1}", arg1, arg2);
                Singleton<UIManager>.Instance.HideIndicator();
            }, null, null, true
        );
    }
}
