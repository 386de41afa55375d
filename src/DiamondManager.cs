
/// <summary>
/// Keeps the persisted diamond balance in two parts: a spendable diamonds count and a pending
/// preDiamonds count. AddDiamond credits either part, CostDiamond spends only from diamonds, and
/// MergeDiamond moves pending into spendable. Add and cost log the combined total whenever a reason
/// is given.
/// </summary>
public class DiamondManager : Singleton<DiamondManager>
{
    // 筹码添加
    public void AddDiamond(int delta, string reason, bool delay = false, int param = -1)
    {
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        // With delay set, the credit goes to preDiamonds and cannot be spent until MergeDiamond
        // runs.
        if (delay)
        {
            currency.preDiamonds = currency.preDiamonds + delta;
        }
        else
        {
            currency.diamonds = currency.diamonds + delta;
        }

        if (!string.IsNullOrEmpty(reason))
        {
            Singleton<LogMan>.Instance.ItemChangeRecord(PropsType.Diamond.ToString(), delta, reason, param, currency.diamonds + currency.preDiamonds);
        }
    }

    // 筹码消耗
    public bool CostDiamond(int delta, string reason, int param = -1)
    {
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        // A negative delta is refused, since subtracting it would raise the balance.
        if (delta < 0)
            return false;

        // Spends nothing unless the whole amount is available: with 5 diamonds, a delta of 8
        // returns false, and pending preDiamonds are never counted.
        if (currency.diamonds >= delta)
        {
            currency.diamonds = currency.diamonds - delta;
            if (!string.IsNullOrEmpty(reason)) Singleton<LogMan>.Instance.ItemChangeRecord(PropsType.Diamond.ToString(), -delta, reason, param, currency.diamonds + currency.preDiamonds);
            return true;
        }
        return false;
    }

    // 筹码合并
    public void MergeDiamond()
    {
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        if (currency.preDiamonds > 0)
        {
            currency.diamonds += currency.preDiamonds;
            currency.preDiamonds = 0;
        }
    }
}
