/// <summary>
/// Low-frame-rate event; Data stores the measured fps and returns itself.
/// </summary>
public class LowFpsEvent : Subject<LowFpsEvent>
{
    public int fps;

    public LowFpsEvent Data(int fps)
    {
        this.fps = fps;
        return this;
    }
}
