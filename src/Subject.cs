/// <summary>
/// Trigger and TriggerInMainThread hand this object, as T, to EventManager.
/// </summary>
public class Subject<T> where T : Subject<T>
{
    public void Trigger()
    {
        EventManager.Instance.Notify((T)this);
    }

    public void TriggerInMainThread()
    {
        EventManager.Instance.NotifyInMainThread((T)this);
    }
}
