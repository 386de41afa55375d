// The ad event logged, sent to the log server as an int (LogMan.AdRecord, RewardAdRecord).
public enum AdPage
{
    PAGE_AD_READY,
    PAGE_AD_SHOW,
    PAGE_AD_STATISTIC,
    PAGE_REWARD_AD_SHOW_BEGIN,
    PAGE_REWARD_AD_SHOW,
    PAGE_REWARD_AD_STATISTIC,
}
