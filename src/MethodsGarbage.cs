/*
 * Dustbin for the waiter's food. BeginCook runs only while the bin is idle and the waiter holds
 * food. It drops the scorched items, or every item if none is scorched, and sums a penalty from
 * their prices. It records the count and penalty in the level result, the score and the
 * statistics. It then plays the work animation and advances the state; CookingDone puts the bin
 * back to idle.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 垃圾桶: 扔掉服务员手上的食物(优先扔烧焦的)。每扔一份计入关卡结果(不扔垃圾目标),
/// 并按菜价乘以dustbinPunishRatio扣分。
/// </summary>
public class MethodsGarbage : Methods
{
    public MethodsGarbage(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {
    }

    public override bool IsDefaultMethod()
    {
        return true;
    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        if (executer == null || executer.foodList.Count == 0 || GetCurrentStateType() != MethodStateType.Idle)
        {
            return false;
        }

        List<Food> dropList = executer.foodList.FindAll(item => item.Scorched);
        if (dropList.Count == 0)
        {
            // Copies the list, so DropFood is not handed the waiter's own list object.
            dropList = new List<Food>(executer.foodList);
        }

        int punish = 0;
        for (int i = 0; i < dropList.Count; i++)
        {
            // Each item is rounded on its own: price 30 at ratio 0.3 gives 9, so two such items
            // cost 18.
            punish += Mathf.RoundToInt(dropList[i].Price * Singleton<Globals>.Instance.V.dustbinPunishRatio);
        }
        executer.DropFood(dropList);

        LevelManager level = LevelManager.Instance;
        GameBehaviour behaviour = level.GetGameBehaviour();
        if (behaviour != null)
        {
            behaviour.GetLevelResult().GabageFoodCount += dropList.Count;
            if (punish > 0 && behaviour.GetLevelHeadLeftController() != null)
            {
                // The penalty is taken off the score as a negative point change.
                behaviour.GetLevelHeadLeftController().PointChange(-punish);
            }
        }
        if (level.StatisticData != null)
        {
            level.StatisticData.throwed_food_count += dropList.Count;
            level.StatisticData.throw_money_total += punish;
        }

        content.StartWork();
        ChangeToNextState();
        return true;
    }

    public override void CookingDone()
    {
        content.StartCookDone();
        RestState();
    }
}
