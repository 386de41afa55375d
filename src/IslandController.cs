/*
 * Runs the island scene. Awake places each map prefab under the map root with the same index.
 * Start opens the top UI, starts island music, checks online tasks and listens for the Android
 * escape event. PreLoad decides whether a story must play before the scene is ready; if so, it
 * creates the guider and plays that story, and when the story ends the guide points at a map
 * entrance or the avatar button. Escape presses open one quit confirmation at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio; 
using UnityEngine.UI;

public class IslandController : SingletonOnce<IslandController>, IEventHandler<AndroidEscapeEvent>
{
    public GameObject[] m_MapRoots;

    public GameObject[] m_MapPrefabs;

    //Debugger
    public GameObject m_DebuggerObject;
    
    private IslandTopController m_TopController;

    protected bool m_EscapeShowing = false;

    protected override void Awake()
    {
        base.Awake();
        for (int i = 0; i < m_MapPrefabs.Length; ++i)
        {
            // Only as many prefabs as there are roots are placed. For example, 5 prefabs and 3
            // roots instantiate 3 maps.
            if (i >= m_MapRoots.Length)
            {
                break;
            }
            Transform mapTrans = Instantiate(m_MapPrefabs[i]).transform;
            mapTrans.SetParent(m_MapRoots[i].transform, false);
            mapTrans.Reset();
        }
    }

	void Start()
	{
        // The top controller arrives through a callback, so m_TopController stays null until the
        // window has loaded; OnGuideAvatar checks for this.
        Singleton<UIManager>.Instance.OpenLevelWindow("Island/top_ui/Prefabs/top_ui", (UITopWindow obj) =>
        {
            if (obj != null)
            {
                m_TopController = obj.GetComponent<IslandTopController>();
            }
        });

        SingletonPersistent<SoundManager>.Instance.PlayBackgroundMusic(EnumAudioKey.bgm_Island, true, true);
        Singleton<BackgroundDataManager>.Instance.IsInIsland = true;

        Singleton<TaskManager>.Instance.CheckHaveOnlineTask();

        Init();
        
        m_DebuggerObject.SetActive(false);

        EventManager.Instance.Subscribe<AndroidEscapeEvent>(this);
    }

    private void Init()
	{
    }

    public void OnDebugger()
    {
        Singleton<UIManager>.Instance.OpenPopWindow("Debugger/Prefabs/DebuggerFrame");
    }

    protected override void OnDestroy()
    {
        // Unsubscribing here stops escape events from reaching a destroyed controller.
        EventManager.Instance.Unsubscribe<AndroidEscapeEvent>(this);
        base.OnDestroy();
    }

    #region Guide

    /// <summary>
    /// Set when PreLoad requests the story window and cleared in OnStoryEnded.
    /// </summary>
    private bool m_IsInStoryGuide = false;

    public void OnStoryEnded()
	{
        m_IsInStoryGuide = false;

        if (SingletonOnce<UIGuider>.Instance != null)
        {
            // The game start guide takes precedence over the avatar guide, and neither runs
            // without a UIGuider instance.
            if (GuideUtils.IsGuideTrigged(UIGuideStep.GameStart))
            {
                OnGuideFirst();
                return;
            }
            else if (GuideUtils.IsGuideTrigged(UIGuideStep.Avatar))
            {
                OnGuideAvatar();
                return;
            }
        }
    }

    private void OnGuideFirst()
    {
        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StoryEnd);

        SingletonOnce<UIGuider>.Instance.StartGuide(UIGuideStep.GameStart);

        // The map id defaults to 1 and is replaced by the number before the first dash in guide
        // 90's trigger value, so "3-2" gives 3. int.TryParse writes 0 when parsing fails, so an
        // unparsable value yields map 0, not 1.
        int mapId = 1;
        TableGuide guide = TableManager.GetGuideByID(90);
        if(guide != null)
        {
            string[] cs = guide.triggerValue.Split('-');
            if (cs != null && cs.Length > 0)
            {
                int.TryParse(cs[0], out mapId);
            }
        }


        MapEntrance entrance;
        // Only the first entrance found under each root is checked, and the loop stops at the
        // first matching entrance that has a button.
        for (int i = 0; i < m_MapRoots.Length; ++i)
        {
            entrance = m_MapRoots[i].GetComponentInChildren<MapEntrance>();
            if (entrance != null && entrance.m_MapId == mapId)
            {
                Button button = entrance.GetComponentInChildren<Button>();
                if (button != null)
                {
                    RectTransform rectTransform = button.GetComponent<RectTransform>();
                    // Tapping the highlighted button clears the mask highlight, then forwards the
                    // click to the entrance and records the step.
                    SingletonOnce<UIGuider>.Instance.GuidePoint(rectTransform, true, () =>
                    {
                        SingletonOnce<UIGuider>.Instance.GuidePoint(Vector2.zero, 0, false);

                        entrance.OnMapClicked();
                        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.ClickRestaurant);
                    });
                    break;
                }
            }
        }
    }

    private void OnGuideAvatar()
    {
        if (m_TopController != null)
        {
            Button avatar = m_TopController.m_AvatarButton;
            if (avatar != null)
            {
                SingletonOnce<UIGuider>.Instance.StartGuide(UIGuideStep.Avatar);

                RectTransform rectTransform = avatar.GetComponent<RectTransform>();
                SingletonOnce<UIGuider>.Instance.GuidePoint(rectTransform, true, () =>
                {
                    SingletonOnce<UIGuider>.Instance.GuidePoint(Vector2.zero, 0, false);

                    m_TopController.OnAvatar();
                });
            }
        }
    }

    public void PreLoad(Action onLoaded)
    {
        Singleton<LevelChoosePool>.Instance.CreatePool(8);

        // A story plays when an unlock-triggered guide exists and the game start guide is
        // unfinished. Otherwise it plays only if the avatar row exists with a pass-level trigger
        // and that guide was triggered. In every other case, onLoaded runs at once.
        TableGuide table = TableManager.GetGuide(item => item.triggerType == (int)UIGuideTriggerType.UnLock);
        if (table == null || GuideUtils.IsGuideFinished(UIGuideStep.GameStart))
        {
            // is avatar
            table = TableManager.GetGuide(item => item.id == (int)UIGuideStep.Avatar && item.triggerType == (int)UIGuideTriggerType.PassLevel);
            if (table == null || !GuideUtils.IsGuideTrigged(UIGuideStep.Avatar))
            {
                if (onLoaded != null)
                {
                    onLoaded();
                }
                return;
            }
        }

        UIGuider.CreateGuide(() =>
        {
            m_IsInStoryGuide = true;

            // onLoaded runs after the story window request completes, even when the window is
            // null.
            Singleton<UIManager>.Instance.OpenLevelWindow("Story/Prefabs/StoryFrame", window =>
            {
                if (window != null)
                {
                    StoryController storyFrame = window.GetComponent<StoryController>();
                    // When playback ends, the frame is destroyed and cleared, and then
                    // OnStoryEnded chooses the next guide.
                    storyFrame.onPlayEnded = () =>
                    {
                        if (storyFrame != null)
                        {
                            Destroy(storyFrame.gameObject);
                            storyFrame = null;
                        }

                        OnStoryEnded();
                    };
                    // The lambda reads table's final value, so the avatar path plays the story of
                    // the avatar row.
                    List<TableStory> stories = TableManager.GetStoryList().FindAll(item => item.storyId == table.storyId);
                    storyFrame.Play(stories);
                }

                if (onLoaded != null)
                {
                    onLoaded();
                }
            });
        });
    }
    #endregion

    public void OnNotify(AndroidEscapeEvent message)
    {
        // The flag blocks a second quit box; it is cleared when the box reports a choice.
        if (m_EscapeShowing)
        {
            return;
        }
        m_EscapeShowing = true;

        Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_quitApp,
            EnumTextKey.common_ok, EnumTextKey.common_cancel, arg =>
            {
                m_EscapeShowing = false;
                int type = (int)arg;
                // A result of 0 quits the application; any other result only closes the box.
                if (type == 0)
                {
                    Application.Quit();
                }
            }, autoClose: true, destroyOnLoad: true);
    }

    public bool IsInStoryGuide()
    {
        return m_IsInStoryGuide;
    }
}
