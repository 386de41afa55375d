/// <summary>
/// Login-end event; Data stores the success flag and returns itself.
/// </summary>
public class LoginEndEvent : Subject<LoginEndEvent>
{
    public bool m_LoginSuccess;

    public LoginEndEvent Data(bool success)
    {
        m_LoginSuccess = success;
        return this;
    }
}
