/// <summary>
/// Result a behaviour tree node reports; NONE is the zero default.
/// </summary>
public enum BTreeResult
{
    NONE,
    RUNNING,
    SUCCESS,
    FAILURE,
    BREAK,
}
