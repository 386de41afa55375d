// The menu guides; each value is the id of its row in the guide table (and of its guidestep rows).
public enum UIGuideStep
{
    Invalid = 0,
    GameStart = 90,
    Avatar = 92,
    Props1 = 93,
    Props2 = 94,
    Props3 = 95,
}
