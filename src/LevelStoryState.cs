/*
 * Level state that shows the start or end story dialogue for the current level, then hands over to
 * the init state for START or to settlement for END. The story id comes from the level table. A
 * negative id, no matching lines, or a story window that cannot be obtained all skip straight to
 * OnFin; otherwise OnFin is set as the story controller's end callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelStoryState : LevelState
{
    public enum StoryType
    {
        START,
        END,
    }
    
    protected StoryType m_StoryType;
    protected StoryController m_StoryFrame;

    public LevelStoryState(LevelManager level, StoryType st) : base(level)
    {
        m_StoryType = st;
    }

    public override void OnEnter()
    {
        int storyId = -1;
        
        // This local hides the inherited level field, so within this method "level" is the table
        // row, while OnFin uses the field.
        TableLevel level = MainDataManager.Instance.CurrentMapTableMan.GetLevelByID(LevelManager.m_LevelId);
        if (level != null)
        {
            storyId = (m_StoryType == StoryType.START ? level.startStory : level.endStory);
        }
        
        if (storyId >= 0)
        {
            List<TableStory> dialogList = TableManager.GetStoryList();
            
            List<TableStory> currentStories = dialogList.FindAll(delegate (TableStory instance)
            {
                return instance.storyId == storyId;
            });
            
            if (currentStories == null || currentStories.Count == 0)
            {
                OnFin();
            }
            else
            {
                UIManager.Instance.OpenLevelWindow("Story/Prefabs/StoryFrame", delegate (UITopWindow window)
                {
                    if (window == null)
                    {
                        OnFin();
                    }
                    else
                    {
                        m_StoryFrame = window.GetComponent<StoryController>();
                        if(m_StoryFrame == null)
                        {
                            OnFin();
                        }else
                        {
                            m_StoryFrame.onPlayEnded = OnFin;
                            m_StoryFrame.Play(currentStories);
                        }
                    }
                });
            }
        }else
        {
            OnFin();
        }

        // Background music for START begins right away, without waiting for the story window or
        // its end.
        if (m_StoryType == StoryType.START && LevelManager.Instance != null)
        {
            LevelManager.Instance.PlayBackgroundMusic();
        }
    }

    private void OnFin()
    {
        // The story controller is released before the state change so its window does not outlive
        // the story.
        if(m_StoryFrame)
        {
            m_StoryFrame.Release();
            m_StoryFrame = null;
        }

        if (m_StoryType == StoryType.START)
        {
            level.ChangeState(new LevelInitState(level));
        }
        else if(m_StoryType == StoryType.END)
        {
            level.ChangeState(new LevelSettlementState(level));
        }
    }
}
