/// <summary>
/// Three build states, numbered 0 to 2 in the order listed.
/// </summary>
public enum VersionStatus
{
    RELEASE,
    DEBUG,
    LOCAL,
}
