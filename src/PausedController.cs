/*
 * Pause overlay for a level. Opening it pauses the game and sets the animator "state" to 3, and
 * resuming restores play and sets it to 4. Other buttons toggle fullscreen, open settings, restart
 * through the level-start popup, or confirm leaving. The LevelHeadRightController passed on open
 * is told when the leave dialog shows and when the overlay ends.
 */
using UnityEngine;

public class PausedController : UITopWindow
{
    public GameObject m_FullScreenObject;
    public GameObject m_FullScreenFlag;

    private LevelHeadRightController m_LevelHeadRight;

    /// <summary>
    /// These defaults are replaced with 3 and 4 in OnOpened before the animator reads them.
    /// </summary>
    private int m_BeginState = 1;
    private int m_EndState = 2;

    /// <summary>
    /// Reads Unity's fullscreen flag directly, and setting it also syncs the flag icon.
    /// </summary>
    public bool IsFullScreen
    {
        get
        {
            return Screen.fullScreen;
        }
        set
        {
            Screen.fullScreen = value;
            m_FullScreenFlag.SetActive(value);
        }
    }

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        if (arg != null)
        {
            m_LevelHeadRight = arg as LevelHeadRightController;
        }

        LevelManager.Instance.PauseGame();

        m_BeginState = 3;
        m_EndState = 4;
        m_FullScreenObject.SetActive(false);

        if (m_Animator != null)
        {
            m_Animator.SetInteger("state", m_BeginState);
        }
    }

    public void OnFullScreenChanged()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        IsFullScreen = !IsFullScreen;
    }

    public void OnSetting()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        Singleton<UIManager>.Instance.OpenPopWindow("setting/Prefabs/setting");
    }

    public void OnRestart()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        var _data = new LevelBeginController.LevelBeginControllerData()
        {
            map = Singleton<MainDataManager>.Instance.CurrentMap,
            timeLine = Singleton<MainDataManager>.Instance.CurrentTimeLine,
            isRestart = true,
        };
        // The pause window destroys itself only when the start popup reports true for a restart.
        _data.OnCallBack += (arg) =>
        {
            var _isRestart = (bool)arg;
            if (_isRestart)
            {
                Destroy(gameObject);
            }
        };

        Singleton<UIManager>.Instance.OpenPopWindow("Level/Prefabs/start", null, _data);
    }

    public void OnLeave()
    {
        if (m_LevelHeadRight != null)
        {
            m_LevelHeadRight.SetShowLeaveGame(true);
        }
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_paused_leave, EnumTextKey.common_ok,
            EnumTextKey.common_cancel, (arg) =>
            {
                // The header's leave flag is cleared whichever button is pressed.
                if (m_LevelHeadRight != null)
                {
                    m_LevelHeadRight.SetShowLeaveGame(false);
                }

                int _result = 0;
                // A result of 0 confirms and aborts the level; any other or unparsable result
                // keeps the pause open.
                if (arg != null && int.TryParse(arg.ToString(), out _result) && _result == 0)
                {
                    LevelManager.Instance.AbortGame();
                }
            });
    }

    public void OnResume()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        LevelManager.Instance.ResumeGame();

        if (m_Animator != null)
        {
            m_Animator.SetInteger("state", m_EndState);
        }
    }

    /// <summary>
    /// Resets the header's leave flag before the overlay destroys itself.
    /// </summary>
    public void PlayEnd()
    {
        if (m_LevelHeadRight != null)
        {
            m_LevelHeadRight.SetShowLeaveGame(false);
        }
        Destroy(gameObject);
    }
}
