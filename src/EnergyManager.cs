/*
 * Tracks the player's energy in the persisted currency record, with checks, spending, capped
 * adding and a timed unlimited mode. After Init, Update runs each frame: it calls FitEnergy on the
 * currency record and refreshes a cached unlimited flag from the stored expiry time. CheckEnergy
 * and CostEnergy read that cached flag, so unlimited mode is ignored until Init has been called
 * and Update has run. Every change of the count goes through ChangeEnergy, which clamps the delta
 * and optionally logs it.
 */
using UnityEngine;

public class EnergyManager : Singleton<EnergyManager>
{
    bool m_IsInit = false;               // 是否已初始化
    /// <summary>
    /// Cached by each Update from GetEnergyUnlimitLeft and read by CheckEnergy, CostEnergy and
    /// IsEnergyUnlimit.
    /// </summary>
    bool m_IsEnergyUnlimit = false;          // 是否体力无限

    public void Init()
    {
        m_IsInit = true;
    }


    public void Update()
    {
        if (!m_IsInit)
            return;

        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        currency.FitEnergy();

        bool IsUnlimit = GetEnergyUnlimitLeft() > 0;
        if (IsUnlimit != m_IsEnergyUnlimit)
        {
            m_IsEnergyUnlimit = IsUnlimit;
        }
    }

    // 体力是否足够
    public bool CheckEnergy(int costEnergy)
    {
        if (m_IsEnergyUnlimit)
            return true;

        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        if (currency.energies >= costEnergy)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// While unlimited, this returns true without spending. Otherwise it spends only when the whole
    /// cost is available.
    /// </summary>
    public bool CostEnergy(int costEnergy, string reason = "")
    {
        if (m_IsEnergyUnlimit)
            return true;

        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        if (currency.energies >= costEnergy)
        {
            DecEnergy(costEnergy, reason);
            return true;
        }

        return false;
    }

    // 体力添加
    public void AddEnergy(int deltaEnergy, string reason = "")
    {
        // Passes isForceAdd, so this gain is not capped and may push energy above energyMax.
        ChangeEnergy(deltaEnergy, true, reason);
    }

    // 体力消耗
    public void DecEnergy(int deltaEnergy, string reason = "")
    {
        ChangeEnergy(-deltaEnergy, false, reason);
    }

    // 体力变化
    public void ChangeEnergy(int deltaEnergy, bool isForceAdd = false, string reason = "")
    {
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        int originalEnergy = currency.energies;
        bool isFull = currency.IsEnergyFull();

        // Unforced gains stop at energyMax: with a cap of 30 and 28 energy, +5 becomes +2, and a
        // full bar gains nothing. Losses stop at zero: with 3 energy, -5 becomes -3. The adjusted
        // delta is what gets logged.
        if (deltaEnergy > 0)
        {
            if (isFull)
            {
                if (!isForceAdd)
                    deltaEnergy = 0;
            }
            else
            {
                if (!isForceAdd && originalEnergy + deltaEnergy > Singleton<Globals>.Instance.V.energyMax)
                {
                    deltaEnergy = Singleton<Globals>.Instance.V.energyMax - originalEnergy;
                }
            }
        }
        else
        {
            if (originalEnergy + deltaEnergy < 0)
            {
                deltaEnergy = -originalEnergy;
            }
        }

        currency.energies = currency.energies + deltaEnergy;
        var energy = currency.energies;

        if (!string.IsNullOrEmpty(reason)) Singleton<LogMan>.Instance.ItemChangeRecord(PropsType.Energy.ToString(), deltaEnergy, reason, 0, energy);
    }

    public void SetEnergyUnlimit(long seconds)
    {
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        currency.EnergyUnlimitTime = Utils.TotalSeconds() + seconds;

    }

    /// <summary>
    /// Returns the seconds left until the stored expiry, 0 at the exact expiry second and -1 once
    /// it has passed; Update counts only positive values as unlimited.
    /// </summary>
    public long GetEnergyUnlimitLeft()
    {
        long curTime = Utils.TotalSeconds();

        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        if (currency.EnergyUnlimitTime >= curTime)
        {
            return currency.EnergyUnlimitTime - curTime;
        }
        else
        {
            return -1;
        }
    }

    public bool IsEnergyUnlimit()
    {
        return m_IsEnergyUnlimit;
    }

    // 返回恢复一次体力的剩余时间
    public long GetRecoverEnergyTime()
    {
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        return currency.GetRecoverEnergyTime();
    }

    public long GetRecoverFullEnergyTime()
    {
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        long time = 0;
        // Adds the countdown to the next point to one energyInterval × 60 per further missing
        // point. With energyMax 30, 27 energy and energyInterval 10, that is 2 × 600 plus the
        // current countdown. At or above the cap the result is 0.
        if (currency.energies < Singleton<Globals>.Instance.V.energyMax)
        {
            if (currency.energies + 1 < Singleton<Globals>.Instance.V.energyMax)
            {
                time = Singleton<Globals>.Instance.V.energyInterval * 60 * (Singleton<Globals>.Instance.V.energyMax - currency.energies - 1);
            }
            time += currency.GetRecoverEnergyTime();
        }

        return time;
    }

}
