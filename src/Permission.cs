/*
 * Social permissions the game asks the login service about, in the SDK's permission codes.
 */
public enum Permission
{
    REQ_FRIEND = (int)Drarevex.Enumerators.Permission.GET_FRIENDS
}
