using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The daily bonus window ("daily_bonus/Prefabs/daily_bonus"), opened by the island's popup chain once
// DailyBonusManager has counted the day into the login streak; its close goes on to the chain's next step.
// It gives one reward of the dailybonus row of the streak's day, drawn by the weights; the chef level's luck
// (TableChefLevel.dailyBonus) moves the draw that far towards the row's later rewards. Type 1, 2 or 3 gives
// that many coins, gems or energy; a props type (100, 200, 300) gives one of the props of that id.
public class DailyBonusController : UIPopWindow
{
    public Image m_Image;
    public Text m_Text;

    protected override void OnOpened(object arg)
    {
        int day = SingletonPersistent<StorageManager>.Instance.GetStorage().bouns.day;
        TableDailyBonus table = TableManager.GetDailyBonus((TableDailyBonus t) => t.times == day);
        if (table == null)
        {
            return;
        }
        int reward = Draw(table);
        Props props = null;
        string reason = "daily_bonus";
        switch (table.type)
        {
            case 1:
                props = new Props { id = (int)PropsType.Coin, amount = reward };
                Singleton<CoinManager>.Instance.AddCoin(reward, reason);
                break;
            case 2:
                props = new Props { id = (int)PropsType.Diamond, amount = reward };
                Singleton<DiamondManager>.Instance.AddDiamond(reward, reason);
                break;
            case 3:
                props = new Props { id = (int)PropsType.Energy, amount = reward };
                Singleton<EnergyManager>.Instance.AddEnergy(reward, reason);
                break;
            case 100:
            case 200:
            case 300:
                props = new Props { id = reward, amount = 1 };
                SingletonPersistent<StorageManager>.Instance.GetStorage().currency.IncProps(reward, 1, reason);
                break;
        }
        if (props == null)
        {
            return;
        }
        Singleton<LogMan>.Instance.DailyBonusRecord(day, new List<Props> { props });
        m_Text.text = string.Format("X{0}", props.amount);
        TableProps tableProps = TableManager.GetPropsByID(props.id);
        if (tableProps != null)
        {
            ResourceManager.LoadCommonAtlas((UnityEngine.U2D.SpriteAtlas atlas) =>
            {
                m_Image.sprite = atlas.GetSprite(tableProps.icon);
            });
        }
    }

    private int Draw(TableDailyBonus table)
    {
        int[] rewards = { table.reward1, table.reward2, table.reward3, table.reward4, table.reward5, table.reward6 };
        int[] weights = { table.weight1, table.weight2, table.weight3, table.weight4, table.weight5, table.weight6 };
        int total = 0;
        foreach (int weight in weights)
        {
            total += weight;
        }
        TableChefLevel chef = TableManager.GetChefLevelByID(SingletonPersistent<StorageManager>.Instance.GetStorage().currency.lv);
        int roll = Mathf.Min(Random.Range(0, total) + (chef != null ? chef.dailyBonus : 0), total - 1);
        int i = 0;
        while (roll >= weights[i])
        {
            roll -= weights[i];
            i++;
        }
        return rewards[i];
    }
}
