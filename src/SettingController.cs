/*
 * A settings popup that opens on the native panel with the web panel hidden, and closes entirely
 * when a platform panel reports closing.
 */
using UnityEngine;

public class SettingController : UIPopWindow
{
    public SettingPlatform m_NativeSetting;
    public SettingPlatform m_WebSetting;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        m_NativeSetting.gameObject.SetActive(true);
        m_WebSetting.gameObject.SetActive(false);
    }

    public void OnPlatformClosed()
    {
        OnBtnClose();
    }
}
