/// <summary>
/// Event whose type field names the currency that changed.
/// </summary>
public class CurrencyChangedEvent : Subject<CurrencyChangedEvent>
{
    public enum CurrencyType
    {
        All,
        Coin,
        Diamond,
        Energy,
        Exp,
    }

    public CurrencyType type;
}
