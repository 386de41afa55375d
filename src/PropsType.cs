// Diamond, Coin and Energy have the numbers of the props table's type column.
public enum PropsType
{
    Diamond = 5,
    Coin = 6,
    Energy = 7,
    Exp = 8,
}
