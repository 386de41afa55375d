/// <summary>
/// The two HTTP methods a request can use.
/// </summary>
public enum HttpType
{
    GET,
    POST,
}
