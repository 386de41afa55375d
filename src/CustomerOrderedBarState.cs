/*
 * Entering shows the order frame if dishes remain. A tap queues a ServeTask and shows the check.
 * OnServed matches the waiter's carried food to the orders, adds each match's price and starts
 * eating.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Customer
{
    /// <summary>
    /// 已点菜, 等待上菜。点击顾客时服务员过来上菜; 上了菜就开始吃。
    /// </summary>
    public class CustomerOrderedBarState : CustomerBarState
    {
        public override void OnEnter(Customer customer)
        {
            if (!customer.IsOrderEmpty())
            {
                customer.ShowOrderFrame();
            }
        }

        public override void OnAvatarClicked(Customer customer)
        {
            Waiter waiter = LevelManager.Instance.GetWaiter();
            if (waiter == null || customer.IsOrderEmpty())
            {
                return;
            }
            waiter.AddTask(new ServeTask(waiter, customer));
            customer.ShowCheck();
        }

        public override void OnServed(Customer customer, Waiter waiter)
        {
            customer.HideCheck();

            List<Food> served = new List<Food>();
            TableFood dineFood = null;
            // Walks backwards so RemoveAt does not shift unvisited orders.
            for (int i = customer.orders.Count - 1; i >= 0; i--)
            {
                Food order = customer.orders[i];
                // Each carried dish serves at most one order: same id, not scorched, not already
                // used. Example: two same-id orders and one carried dish serve only one.
                Food food = waiter.foodList.Find(item => item.data.id == order.data.id && !item.Scorched && !served.Contains(item));
                if (food == null)
                {
                    continue;
                }
                served.Add(food);
                customer.foodPrice += food.Price;
                customer.orders.RemoveAt(i);
                order.DestroySelf();
                // Ends as the lowest-index matched order, which is what the customer eats.
                dineFood = order.data;
            }
            // Nothing matched: the check is hidden but the state does not change.
            if (served.Count == 0)
            {
                return;
            }

            waiter.RemoveFoodList(served);
            LevelManager.Instance.StatisticData.complete_food_count += served.Count;
            LevelManager.Instance.CalculateCombo(served.Count, customer);

            customer.OnOrderChanged();
            if (customer.IsOrderEmpty())
            {
                customer.HideOrderFrame(true);
            }
            customer.Eat(dineFood);
        }
    }
}
