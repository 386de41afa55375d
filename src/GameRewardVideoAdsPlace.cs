/*
 * Places where a rewarded video may show; the number of each is the placeId of its row in table
 * adconfig, and the name is the place the ads strategy is asked for. Count ends the list.
 */
public enum GameRewardVideoAdsPlace
{
    Play_level_back,
    Energy_reward,
    Refresh_task,
    Island,
    Count
}
