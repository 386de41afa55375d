/// <summary>
/// An event naming a task type; Data sets it and returns itself.
/// </summary>
public class TaskEventRefresh : Subject<TaskEventRefresh>
{
    public EnumTaskType m_TaskType;

    public TaskEventRefresh Data(EnumTaskType type)
    {
        m_TaskType = type;
        return this;
    }
}
