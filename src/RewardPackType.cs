// The id of the reward table's row that holds the pack.
public enum RewardPackType
{
    Task = 1,
    VideoAds = 2,
    VipCustomer = 3,
}
