/*
 * Kind of a gift, as the server numbers GiftData.type: energy sent or asked by a friend, or the
 * coins a friend's help earned.
 */
public enum GiftType
{
    FriendHelp = 0,
    FriendHelpReward = 1
}
