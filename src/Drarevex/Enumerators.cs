/*
 * Codes shared by the login and pay plugins: login status, error codes carried in SDKError.err, and
 * the permission codes that Login and ChangePermission take.
 */
namespace Drarevex
{
    public static class Enumerators
    {
        public enum ELoginStatus
        {
            NeverLogin = 0,
            Valid = 2
        }

        public enum ErrorCode
        {
            Unknown = 1,
            PluginError = 2,
            InvalidOperation = 3,
            NeedDoSomething = 4
        }

        public enum Permission
        {
            BASICINFO = 1,
            PUBLIC_PROFILE = 2,
            PUBLISH_ACTIONS = 3,
            GET_FRIENDS = 4
        }
    }
}
