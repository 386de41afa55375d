/*
 * Login screen that enters the game once login ends. On Start it subscribes to LoginEndEvent, sets
 * Facebook button visibility, starts in-app purchases with every shop product id, sets the crash
 * user id when a player id exists, and runs the GDPR check. OnNotify handles LoginEndEvent:
 * success requests rewards and calls OnPlay, which loads the Island scene, while failure only logs
 * offline steps. The Facebook button moves LoginManager to SocialBindLoginState.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoginController : UITopWindow, IEventHandler<LoginEndEvent>
{
    public Button m_FacebookButton;

    void Start()
    {
        // Paired with Unsubscribe in OnDestroy so a destroyed window receives no further events.
        EventManager.Instance.Subscribe<LoginEndEvent>(this);
        RefreshFacebook();

        var shopList = TableManager.GetShopList();
        // Each shop row becomes a ProductInfo carrying only its product_id.
        var validProductIds = new List<Drarevex.PluginStructs.ProductInfo>();
        for (int i = 0; i < shopList.Count; i++)
        {
            Drarevex.PluginStructs.ProductInfo info = new Drarevex.PluginStructs.ProductInfo { productId = shopList[i].product_id };
            validProductIds.Add(info);
        }
        Singleton<RentaRia>.Instance.InitializeIAP(validProductIds.ToArray());

        //Crash Manager
        if(Singleton<NetworkManager>.Instance.playerId > 0)
        {
            Singleton<CrashManager>.Instance.userId = Singleton<NetworkManager>.Instance.playerId.ToString();
        }

        GameUtils.CheckAndPopGDPR();
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<LoginEndEvent>(this);
    }

    public void OnPlay()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_GameStart);

        // Play is blocked only when offline and NotifyAndRefresh returns true for NET_ERR;
        // otherwise play continues offline.
        if (Singleton<LoginManager>.Instance.IsOffline() && Singleton<HttpManager>.Instance.NotifyAndRefresh(Singleton<HttpErrorCode>.Instance.V.NET_ERR.ToString()))
        {
            return;
        }

        // With IsIPFilter set, a message box is shown instead of entering the game.
        if (Singleton<LoginManager>.Instance.IsIPFilter)
        {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_database_unknown, EnumTextKey.common_ok,
                              null, true);
        }
        else
        {
            // The Island scene loads with IslandLoader's preload and finish callbacks.
            SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Island, null, null, IslandLoader.PreLoad, IslandLoader.OnPreLoadFinished);
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StartGame, true);
        }

    }

    public void OnFBLogin()
    {
        // IsOffline(true) also shows the offline message box before returning.
        if (Singleton<LoginManager>.Instance.IsOffline(true))
        {
            return;
        }

        if (Singleton<LoginManager>.Instance.IsIPFilter)
        {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_database_unknown, EnumTextKey.common_ok,
                              null, true);
        }
        else
        {
            Singleton<UIManager>.Instance.ShowIndicator();
            // The indicator stays up until LoginEnd hides it.
            Singleton<LoginManager>.Instance.ChangeState(new SocialBindLoginState());
        }
    }

    void RefreshFacebook()
    {
        if(m_FacebookButton != null)
        {
            // The button is hidden once an account is bound.
            if(Singleton<SocialManager>.Instance.CheckBind())
            {
                m_FacebookButton.gameObject.SetActive(false);
            }
            else
            {
                m_FacebookButton.gameObject.SetActive(true);
            }
        }
    }

    public void OnNotify(LoginEndEvent message)
    {
        Debug.Log("LoginController: OnLoginEnded...");
        RefreshFacebook();
        Singleton<UIManager>.Instance.HideIndicator();
        // A successful login goes straight into the game after requesting rewards.
        if (message.m_LoginSuccess)
        {   
            Debug.Log("Login end online");
            // get rewards
            Singleton<HttpManager>.Instance.GetRewards();
            OnPlay();
        }
        else
        {
            Debug.Log("Login end offline");
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.Offline);
            if (SingletonPersistent<StorageManager>.Instance.m_HaveLocalData)
            {
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.OfflineHaveStorage);
            }
            else
            {
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.OfflineNoStorage);
            }
        }
        Singleton<LogMan>.Instance.LoginRecord();
    }
}
