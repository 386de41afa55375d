// Numbers of the guide table's triggerType column for the menu guides, apart from GuideTriggerType's and
// GuideStepTriggerType's: UnLock starts the first-play guide, PassLevel starts a guide when its
// "map-level" triggerValue is the newest level.
public enum UIGuideTriggerType
{
    UnLock = 11,
    PassLevel = 12,
}
