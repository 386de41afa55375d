/*
 * Warmer that keeps one food in m_WarmerFood. BeginCook passes the held food to the waiter's
 * TakeWarmerFood and stores what comes back. It then rebuilds the food's display under the warmer
 * node. HaveOutput reports whether a food is held.
 */
using UnityEngine;

/// <summary>
/// 保温台: 可以寄存一份(未烧焦的)食物。服务员手上有空位时取回,
/// 手满时与手上的一份交换, 保温台为空时放入一份。
/// </summary>
public class MethodsWarmer : Methods
{
    private Food m_WarmerFood;

    public MethodsWarmer(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {
    }

    public override bool IsDefaultMethod()
    {
        return true;
    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        if (executer == null)
        {
            return false;
        }
        Food oldFood = m_WarmerFood;
        m_WarmerFood = executer.TakeWarmerFood(oldFood);
        // With nothing held before or after, no exchange happened, so the touch fails.
        if (oldFood == null && m_WarmerFood == null)
        {
            return false;
        }
        RefreshWarmerFood();
        return true;
    }

    public override bool HaveOutput()
    {
        return m_WarmerFood != null;
    }

    void RefreshWarmerFood()
    {
        if (m_WarmerFood == null)
        {
            return;
        }
        // 离开服务员手上时旧的显示物体已被销毁, 重新创建
        m_WarmerFood.DestroySelf();
        GameObject obj = m_WarmerFood.GetFoodObj(false);
        // Falls back to the content's own transform when no warmer node is set.
        Transform node = content.warmerNode != null ? content.warmerNode.transform : content.transform;
        obj.transform.SetParent(node);
        obj.transform.Reset();
    }
}
