/*
 * Caches the first row of the globals table when Init runs and exposes it through V, which stays
 * null until then.
 */
using CK.Frameworks;

public class Globals : Singleton<Globals>
{
    private TableGlobals m_Globals;

    public void Init()
    {
        m_Globals = TableManager.GetGlobalsByIndex(0);
    }

    public TableGlobals V
    {
        get { return m_Globals; }
    }
}
