/// <summary>
/// Subject event carrying a pause flag; Data sets the flag and returns the event for chaining.
/// </summary>
public class GamePauseEvent : Subject<GamePauseEvent>
{
    public bool isPaused;

    public GamePauseEvent Data(bool isPaused)
    {
        this.isPaused = isPaused;
        return this;
    }
}
