/// <summary>
/// Data sets type, count, and map and level ids (default -1), then returns itself for Trigger.
/// </summary>
public class TaskEvent : Subject<TaskEvent>
{
    public EnumTaskType m_TaksType;
    public int m_Count;
    public int m_MapId;
    public int m_LevelId;

    public TaskEvent Data(EnumTaskType type, int count, int mapId = -1, int levelId = -1)
    {
        m_TaksType = type;
        m_Count = count;
        m_MapId = mapId;
        m_LevelId = levelId;
        return this;
    }
}
