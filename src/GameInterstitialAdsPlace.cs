/*
 * Places where an interstitial ad may show; the number of each is the placeId of its row in table
 * adconfig, and the name is the place the ads strategy is asked for. Count ends the list.
 */
public enum GameInterstitialAdsPlace
{
    Background_back,
    Enter_game,
    Play_level_end,
    Count
}
