/*
 * Runs the achievement popup, a two-tab window that switches between the daily quests panel and
 * the achievements panel. Selection goes through the SelectedTableMark property: it clears the old
 * tab's highlight, highlights the new tab and shows the matching panel. OnOpened clears both tabs
 * and then picks the start tab from the argument passed when the window opens. Two red-dot objects
 * are kept in step with the task managers: one shows when any achievement reward can be collected,
 * the other follows the daily quest read and complete flags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;

public class AchievementController : UIPopWindow
{
    public enum TableType
    {
        DailyTask,
        Achievement
    }

    public AchievementTableMark m_DailyQuestsTab;
    public AchievementTableMark m_AchievementsTab;
    public DailyQuests m_DailyQuests;
    public Achievements m_Achievements;
    public GameObject m_DailyCheck;
    public GameObject m_AchievementCheck;


    AchievementTableMark selectedTableMark;

    /// <summary>
    /// The setter always clears the previous tab first; a null value leaves no tab highlighted and
    /// shows no panel.
    /// </summary>
    AchievementTableMark SelectedTableMark
    {
        get
        { 
            return selectedTableMark; 
        }

        set
        {
            if (selectedTableMark != null)
            {
                selectedTableMark.Selected = false;
            }

            selectedTableMark = value;

            if (selectedTableMark != null)
            {
                selectedTableMark.Selected = true;
                ShowShopDisplay(selectedTableMark.Type);
            }
        }
    }

    /// <summary>
    /// Any type other than DailyQuests falls through to the achievements panel.
    /// </summary>
    void ShowShopDisplay(AchievementType type)
    {
        if (type == AchievementType.DailyQuests)
        {
            m_DailyQuests.gameObject.SetActive(true);
            m_Achievements.gameObject.SetActive(false);
            m_DailyQuests.Show();
        }
        else
        {
            m_DailyQuests.gameObject.SetActive(false);
            m_Achievements.gameObject.SetActive(true);
            m_Achievements.Show();
        }
    }

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        m_DailyQuestsTab.Selected = false;
        m_AchievementsTab.Selected = false;
        // The backing field is cleared directly, not through the property, so no panel is shown
        // yet and the click handler's already-selected check cannot return early on reopen.
        selectedTableMark = null;
        m_DailyCheck.SetActive(false);
        CheckAchievement();

        // arg must be a boxed TableType, because the unboxing cast needs exactly that type.
        if ((TableType)arg == TableType.Achievement)
        {
            OnAchievementsClick();
        }
        else
        {
            OnDailyQuestsClick();
        }                
    }

    public void OnDailyQuestsClick()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnSpecial);

        // Clicking the already selected tab still plays the sound but skips the panel switch and
        // the dot refresh.
        if (SelectedTableMark == m_DailyQuestsTab)
        {
            return;
        }
        else
        {
            SelectedTableMark = m_DailyQuestsTab;
        }       
        CheckAchievement();
    }

    public void OnAchievementsClick()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnSpecial);

        if (SelectedTableMark == m_AchievementsTab)
        {
            return;
        }
        else
        {
            SelectedTableMark = m_AchievementsTab;
        }   
            // Opening the achievements tab hides its own dot and recomputes the daily dot instead.
            m_AchievementCheck.SetActive(false);
            CheckDaily();
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        m_DailyQuests.Close();
    }

    void CheckDaily()
    {
        DailyQuestsManager manager = TaskManager.Instance.GetDailyQuestsManager();
        bool ifRead = manager.IsCurrentTaskRead();        
        bool isComplete = manager.IsTaskCompleteNoReceived();        
        // The daily dot shows only when both manager flags are false.
        m_DailyCheck.SetActive(!isComplete && !ifRead);
    }

    void CheckAchievement()
    {
        m_AchievementCheck.SetActive(TaskManager.Instance.GetAchievementManager().IsTaskCompleteTarget());
    }
}
