using System.Collections.Generic;
using UnityEngine;

// The daily login bonus (storage.bouns). The first time the island asks on a new day, the day joins the login
// streak (day: the streak's day, back to 1 after a missed day and after the dailybonus table's last day;
// maxDay: the longest streak) and the daily bonus window is due; later asks that day answer no.
public class DailyBonusManager : Singleton<DailyBonusManager>
{
    public bool CanShowDaiyBonus()
    {
        int lastDay = 0;
        List<TableDailyBonus> list = TableManager.GetDailyBonusList();
        for (int i = 0; list != null && i < list.Count; i++)
        {
            lastDay = Mathf.Max(lastDay, list[i].times);
        }
        StorageDailyBouns bouns = SingletonPersistent<StorageManager>.Instance.GetStorage().bouns;
        long now = Utils.TotalSeconds();
        if (lastDay == 0 || Utils.IsSameDay(bouns.time, now))
        {
            return false;
        }
        bouns.day = (Utils.GetDayInterval(now, bouns.time) == 1 && bouns.day < lastDay) ? bouns.day + 1 : 1;
        bouns.maxDay = Mathf.Max(bouns.maxDay, bouns.day);
        bouns.time = now;
        return true;
    }
}
