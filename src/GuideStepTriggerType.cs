// Numbers of the guide tables' triggerType column, apart from GuideTriggerType's: TouchAny and
// TouchMask end a guidestep row on a touch, GameStart starts a guide row when its level begins.
public enum GuideStepTriggerType
{
    TouchAny = 8,
    TouchMask = 9,
    GameStart = 10,
}
