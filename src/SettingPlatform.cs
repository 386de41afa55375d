/*
 * Drives a settings panel. Start fills the version and user-id labels, copies the sound and music
 * switches from SoundManager, shows or hides the unread dot, picks which social-bind control is
 * visible, and subscribes to ReadComplainEvent so OnNotify can refresh the dot later. The public
 * On… handlers are button callbacks, and each plays the click effect first. Some then flip a
 * SettingSwitchFlag and write it back. Others open a popup or hand off to the store, the fan page
 * or the login scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingPlatform : UnityEngine.MonoBehaviour, IEventHandler<ReadComplainEvent>
{
    public Text m_VersionText;
    public Text m_UserIdText;
    public SettingSwitchFlag m_AudioFlag;
    public SettingSwitchFlag m_MusicFlag;
    public SettingSwitchFlag m_NoticeFlag;
    public GameObject m_ContactUsReadPoint;
    public Button m_FacebookOn;
    public GameObject m_FacebookOff;

    void Start()
    {
        m_VersionText.text = string.Format("RV: {0}", Fenvitec.BundleUpdate.Instance.Version);
        // The device's OpenUDID is shown while playerId is still 0. The localized format must keep
        // a {0} slot for whichever value is chosen.
        m_UserIdText.text = string.Format(LanguageManager.Instance.GetStringByKey(EnumTextKey.ui_setting_id, "User ID: {0}"), NetworkManager.Instance.playerId != 0 ? NetworkManager.Instance.playerId.ToString() : DeviceHelper.GetOpenUDID());
        m_AudioFlag.IsOpen = SoundManager.Instance.CanPlaySound;
        m_MusicFlag.IsOpen = SoundManager.Instance.CanPlayMusic;
        // The notice switch always starts off, and nothing in this class reads or saves its state.
        m_NoticeFlag.IsOpen = false;
        m_ContactUsReadPoint.SetActive(BackgroundDataManager.Instance.m_HasUnreadMessage);
        EventManager.Instance.Subscribe<ReadComplainEvent>(this);
        if (SocialManager.Instance.CheckBind()){
            SetFacebookEnabled(true);
        }else{
            SetFacebookEnabled(false);
        }
    }

    /// <summary>
    /// isBind true hides the m_FacebookOn button and shows m_FacebookOff, and false does the
    /// reverse. Either field may be unassigned, hence the separate null checks.
    /// </summary>
    private void SetFacebookEnabled(bool isBind){

        if (m_FacebookOn != null){
            m_FacebookOn.gameObject.SetActive(!isBind);
        }

        if (m_FacebookOff != null){
            m_FacebookOff.SetActive(isBind);
        }

    }

    public void OnAudioChanged()
    {
        // The click is requested while the old CanPlaySound value is still in effect, before the
        // toggle below.
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        // The new state is derived from the switch's own visual (m_OpenObject.activeSelf) and then
        // pushed to SoundManager. The two agree only because Start copied the manager's value into
        // the switch first.
        m_AudioFlag.IsOpen = !m_AudioFlag.IsOpen;
        SoundManager.Instance.CanPlaySound = m_AudioFlag.IsOpen;
    }

    public void OnMusicChanged()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        m_MusicFlag.IsOpen = !m_MusicFlag.IsOpen;
        SoundManager.Instance.CanPlayMusic = m_MusicFlag.IsOpen;
    }

    public void OnNoticeChanged()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        m_NoticeFlag.IsOpen = !m_NoticeFlag.IsOpen;
    }

    public void OnLanguageChanged()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        UIManager.Instance.OpenPopWindow("setting/Prefabs/choose_language");
    }

    public void OnRateUs()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        StorageRateUs data = StorageManager.Instance.GetStorage().rate;
        // Only the first tap sets liked to 1 and resets the LikeUsDt global int to 0. Later taps
        // skip this block and go straight to the store.
        if (data.liked != 1)
        {
            data.liked = 1;
            LocalStorage.SetGlobalInt("LikeUsDt", 0);
        }
        AdsMan.Instance.SetAdBackground();
        LogMan.Instance.UIClickRecord(UIClick.UI_CLICK_RATE_SETTING);
        GameManager.Instance.OpenStore();
    }

    public void OnContactUs()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        UIManager.Instance.OpenPopWindow("Contact_us/Prefabs/contact_us");
    }

    public void OnFacebook()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        if(LoginManager.Instance.IsOffline(true)){
            return;
        }

        AdsMan.Instance.SetAdBackground();
        // Disabled so a second tap cannot start another scene change. Nothing in this class turns
        // it back on.
        m_FacebookOn.interactable = false;
        // The lambda is handed to the scene change rather than run here. It shows the busy
        // indicator and switches login to SocialBindLoginState.
        SceneMan.Instance.ChangeNextScene(SceneMan.Scene.Login, null, null, LoginLoader.PreLoad, () =>
        {
            UIManager.Instance.ShowIndicator();
            LoginManager.Instance.ChangeState(new SocialBindLoginState());
        });
        SoundManager.Instance.StopAllEffects();
        SoundManager.Instance.StopMusic();
    }

    public void OnFanpage()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        GameManager.Instance.OpenFanpage();
    }

    public void OnNotify(ReadComplainEvent message)
    {
        // Re-reads the flag instead of using the event payload, so the dot always matches
        // BackgroundDataManager.
        m_ContactUsReadPoint.SetActive(BackgroundDataManager.Instance.m_HasUnreadMessage);
    }
}
