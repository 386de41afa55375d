// The props table's priceType column.
public enum StorePriceType
{
    Coin = 0,
    Diamond = 1,
}
