/*
 * Singleton state machine for login. ChangeState exits the old ConnectState and enters the new
 * one, beginning with SocialLoginState in Start. LoginEnd finishes the flow: it saves social data
 * on success or switches to offline on failure, then hides the indicator, fires LoginEndEvent and
 * clears the state. m_IsOffLine starts true.
 */
using UnityEngine;

public class LoginManager : Singleton<LoginManager>
{
    public bool m_IsOffLine = true;
    public bool m_IsNewPlayer;
    public bool IsIPFilter;

    public ConnectState m_CurrentState;

    public void ChangeState(ConnectState state)
    {
        if (m_CurrentState != null)
        {
            m_CurrentState.OnExit();
        }

        m_CurrentState = state;

        // Passing null, as LoginEnd does, only exits the current state.
        if (m_CurrentState != null)
        {
            m_CurrentState.OnEnter();
        }
    }

    public void LoginEnd(bool isLoginSuccess, long errorCode = 0)
    {
        if (isLoginSuccess == true)
        {
            Singleton<SocialManager>.instance.SaveSocialData();
        }
        else
        {
            ChangeToOffLine(errorCode.ToString());
        }

        Singleton<UIManager>.Instance.HideIndicator();
        EventManager.Instance.Trigger<LoginEndEvent>().Data(isLoginSuccess).Trigger();

        // The state is cleared after the event fires, so handlers can still read the finishing
        // state through GetConnectState.
        ChangeState(null);
        Singleton<VipCustomerManager>.Instance.RandomMapLevel();
    }

    public ConnectState GetConnectState()
    {
        return m_CurrentState;
    }

    public void ChangeToOffLine(string errorCode, bool isNotify = true)
    {
        m_IsOffLine = true;
        EventManager.Instance.Trigger<OfflineStateChangeEvent>().Data().Trigger();
        if (isNotify)
        {
            Singleton<HttpManager>.Instance.NotifyAndRefresh(errorCode);
        }
    }

    public void Start()
    {
        Debug.Log("LoginManager start");
        ChangeState(new SocialLoginState());
    }

    /// <summary>
    /// Returns 0 when online, 2 when offline but holding a token, and 1 when offline with no token.
    /// </summary>
    public int GetNetStatus()
    {
        if (m_IsOffLine == true)
        {
            if (string.IsNullOrEmpty(Singleton<NetworkManager>.Instance.token) == false)
            {
                return 2;
            }
            return 1;
        }
        return 0;
    }

    public bool IsOffline(bool needNotify = false)
    {
        if (m_IsOffLine)
        {
            if (needNotify)
            {
                Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_msgbox_offline, EnumTextKey.common_ok, null, true);
            }
            return true;
        }
        return false;
    }
}
