/// <summary>
/// Event carrying an int state; Data fills it and returns itself.
/// </summary>
public class AnimatorStateEvent : Subject<AnimatorStateEvent>
{
    public int state;

    public AnimatorStateEvent Data(int state)
    {
        this.state = state;
        return this;
    }
}
