// Also the index of the property's icon in UpgradeProgress.m_IconObjects.
public enum UpgradePropertyType
{
    Capacity = 0,
    CookTime = 1,
    Coin = 2,
    BurnTime = 3,
    OutPutNum = 4,
}
