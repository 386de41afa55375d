// Numbers of the guidestep table's actionType column (int); 0 is no action.
public static class GuideActionType
{
    public const int Customer = 1;
    public const int MaskPoint = 2;
    public const int MaskCooker = 3;
    public const int MaskIcon = 4;
    public const int MaskBillAuto = 5;
    public const int MaskOrder = 6;
}
