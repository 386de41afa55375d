// The tab the invite-friends window opens on: send energy to friends or ask them for it.
public enum FriendTableType
{
    SendGift,
    AskGift,
}
