// Numbers of the guide tables' triggerType column (int): the condition that ends a guidestep row;
// BurnEvent starts a guide row. Touch ends the step at once.
public static class GuideTriggerType
{
    public const int Touch = 0;
    public const int NotHasFood = 1;
    public const int HasFood = 2;
    public const int BillReady = 3;
    public const int CustomerExit = 4;
    public const int OrderChange = 5;
    public const int CookerFinished = 6;
    public const int BurnEvent = 7;
}
