// The shop table's productType column.
public enum StoreProductType
{
    Diamond = 0,
    Coin = 1,
}
