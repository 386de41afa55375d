/*
 * Changes the coin balance kept in stored currency, with a second pending balance, preCoins, for
 * gains that are credited later by MergeCoin. Every gain raises an earnCoins task event, even when
 * delayed. Gains or costs with a non-empty reason are logged with coins plus preCoins as the
 * balance.
 */
using UnityEngine;

public class CoinManager : Singleton<CoinManager>
{
    public void AddCoin(int delta, string reason, bool delay = false,int param = -1)
    {
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        if (delay)
        {
            currency.preCoins += delta;
        }
        else
        {
            currency.coins += delta;
        }
        EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.earnCoins, delta).Trigger();
        //LogInfo
        if (!string.IsNullOrEmpty(reason))
        {
            Singleton<LogMan>.Instance.ItemChangeRecord(PropsType.Coin.ToString(), delta, reason, param,currency.coins + currency.preCoins);
        }
    }

    public bool CostCoin(int delta, string reason, int param = -1)
    {
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        // A negative cost would add coins, so it is refused. A cost of zero succeeds.
        if (delta < 0)//cost negative value is invaild
        {
            return false;
        }

        // Only coins can pay, not preCoins. On a shortfall nothing changes and false is returned.
        if (currency.coins >= delta)
        {
            currency.coins -= delta;
            //LogInfo
            if (!string.IsNullOrEmpty(reason))
            {
                Singleton<LogMan>.Instance.ItemChangeRecord(PropsType.Coin.ToString(), -delta, reason,param, currency.coins + currency.preCoins);
            }
            return true;
        }
        return false;
    }

    public void MergeCoin()
    {
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        if (currency.preCoins > 0)
        {
            currency.coins += currency.preCoins;
            currency.preCoins = 0;
        }
    }
}
