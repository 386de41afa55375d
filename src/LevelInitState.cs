/*
 * Level state that starts a play session. Its constructor does the bookkeeping: it records the
 * last entered map and level, logs the entry, stamps the start time, raises the stored play count
 * for the level and reports each prop in use to the task system. OnEnter then creates the game
 * behaviour, shows its start UI and sets the super state of every cook area to match the
 * super-cooker prop.
 */
using UnityEngine;

public class LevelInitState : LevelState
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LevelInitState"/> class.
    /// </summary>
    /// <param name="level">Level.</param>
    public LevelInitState(LevelManager level) : base(level)
    {
        BackgroundDataManager.Instance.LastEnterLevelId = LevelManager.m_LevelId;
        BackgroundDataManager.Instance.LastEnterMapId = LevelManager.m_MapId;
        LogMan.Instance.EnterLevelRecord(LevelManager.m_MapId, LevelManager.m_LevelId, "None");
        TaskManager.Instance.ClearTaskChangeState();

        level.StatisticData.levelStartTime = Utils.TotalMilliseconds();

        StorageMap m = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(LevelManager.m_MapId, true);
        StorageLevel l = m.GetLevel(LevelManager.m_LevelId);

        // The first visit to a level has no stored record, so one is created and added before
        // counting, and IsDirty marks the map as changed.
        if(l == null)
        {
            l = new StorageLevel() { id = LevelManager.m_LevelId };
            m.AddLevel(l);
        }

        l.times++;
        m.IsDirty = true;

        CheckPropsUse();

        level.CheckGuide();
    }

    /// <summary>
    /// Raises the enter event.
    /// </summary>
    public override void OnEnter()
    {
        GameBehaviour cursorBehaviour = level.CreateGameBehaviour();

        if(cursorBehaviour != null)
        {
            cursorBehaviour.OnGameShowBeginUI();

            var areas = LevelManager.Instance.GetMap().GetMapAreas();
            foreach(var cursorArea in areas)
            {
                if(cursorArea.CookContent)
                {
                    cursorArea.CookContent.IsSupperState = BackgroundDataManager.Instance.UseLevelPropsInfo().UseSuperCooker;
                }
            }
        }
    }

    private void CheckPropsUse()
    {
        BackgroundDataManager.LevelPropsInfo info = BackgroundDataManager.Instance.UseLevelPropsInfo();
        if (info.UseSuperCooker)
        {
            // Each active prop triggers its own task type with a count of 1, so using all three
            // raises three separate events.
            EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.usePropsA, 1, -1, -1).Trigger();
        }
        if (info.UseMagicShoes)
        {
            EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.usePropsB, 1, -1, -1).Trigger();
        }
        if (info.UseAddTip)
        {
            EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.usePropsC, 1, -1, -1).Trigger();
        }
    }
}
