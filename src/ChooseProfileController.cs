/*
 * Popup for choosing between two save copies. OnOpened takes a Profile pair and shows the local
 * storage in the left item and the server storage in the right item. Either choice button, or the
 * close button, logs the click, plays a sound, fires OnCallBack with true for local or false for
 * server, and releases the window. Callers subscribe to OnCallBack to act on the choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseProfileController : UIPopWindow
{
    public GameObject m_TipText;

    public ChooseProfileItem m_Left;
    public ChooseProfileItem m_Right;

    public class Profile
    {
        public Storage localStorage;
        public Storage severStorage;
    }

    public delegate void ChooseCallBack(bool isChooseLocal = false);
    public event ChooseCallBack OnCallBack;

    Profile m_ProfileData;
    public void CallBack(bool isChooseLocal)
    {
        if (OnCallBack != null)
        {
            OnCallBack(isChooseLocal);
        }
    }

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        Singleton<UIManager>.Instance.HideIndicator();

        if (arg != null)
        {
            m_ProfileData = arg as Profile;

            var leftData = m_ProfileData.localStorage;
            var rightData = m_ProfileData.severStorage;

            m_Left.SetData(leftData);
            m_Right.SetData(rightData);
        }
    }

    public void OnLocalProfileChoose()
    {
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CHOOSE_PROFILE);
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        CallBack(true);
        Release();
    }

    public void OnServerProfileChoose()
    {
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CHOOSE_PROFILE);
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        CallBack(false);
        Release();
    }

    /// <summary>
    /// Closing counts as choosing the local profile, so subscribers still get a callback.
    /// </summary>
    protected override void OnBtnClose()
    {
        OnLocalProfileChoose();
    }
}
