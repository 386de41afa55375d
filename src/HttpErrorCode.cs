/*
 * Caches the single HTTP error code table row at index 0 when Init runs and exposes it through V,
 * which is null before Init.
 */
using CK.Frameworks;

public class HttpErrorCode : Singleton<HttpErrorCode>
{
    private TableHttpErrorCode m_HttpErrorCode;

    public void Init()
    {
        m_HttpErrorCode = TableManager.GetHttpErrorCodeByIndex(0);
    }

    public TableHttpErrorCode V
    {
        get { return m_HttpErrorCode; }
    }
}
