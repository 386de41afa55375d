/*
 * Login status a login group reports when it has no provider to ask; providers report the values
 * of Enumerators.ELoginStatus.
 */
namespace Drarevex
{
    public enum UserLoginStatus
    {
        Error = -1
    }
}
