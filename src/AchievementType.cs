// The tab of the achievement window (AchievementTableMark.m_Type); Achievements is the second tab.
public enum AchievementType
{
    DailyQuests,
    Achievements,
}
