/*
 * Runs a waiter through a deferred state machine, a task queue, and a hand of carried food.
 * ChangeState only records nextState, and the next Update exits the old state, enters the new one,
 * and then ticks it. Each food change calls OnHandsUpdated to show the first and last carried
 * items; AddFood, RemoveFood, RemoveFoodList and TakeWarmerFood also drop the current task.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class Waiter : Role
{
    BasicTask currentTask;
    public Queue<BasicTask> taskQueue = new Queue<BasicTask>();
	public List<Food> foodList = new List<Food>();
    /// <summary>
    /// Checked by HasAvailableFoodPos and TakeWarmerFood; AddFood does not check it.
    /// </summary>
    public int foodLimit = 2;
	public WaiterState state = new WaiterIdleState();
	public WaiterState nextState;

    protected TableWaiter config;

    public Waiter(TableWaiter config)
    {
        this.config = config;
        Debug.LogFormat("Debug: waiter's speed = {0}", Speed);
    }

    public override float Speed
    {
        // For example, speed 3 with speedUp 1, an avatar bonus of 10 and a props bonus of 20 gives
        // 3 * 1.3 = 3.9.
        get { return config.speed*SpeedUp(); }
    }

    float speedUp = 1;

    public float SpeedUp()
    {
        // The bonuses are percentages, added to the multiplier after dividing by 100.
        float addSpeedUp = (Singleton<BackgroundDataManager>.Instance.UseAvataInfo().SpeedAdd + Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().GetSpeedAdd())/100f;
        return speedUp+ addSpeedUp;
    }

    /// <summary>
    /// 召唤道具加速
    /// </summary>
    public void AddPropsSpeedUp(float addUp)
    {
        // Boosts accumulate, because each call adds to the stored multiplier.
        speedUp += addUp;
    }

    public override void Update(float dt)
	{
        base.Update(dt);

        // Pending transitions are applied here, at the start of the next tick, so exit and enter
        // never run inside another state's code.
        if (nextState != null)
        {
            if(state != null)
        		state.OnExit(this);
            state = nextState;
            nextState = null;
            state.OnEnter(this);
        }

        if (state != null)
        {
            state.Update(this, dt);
        }
	}

    //大概是这样：
    //第一步：当前状态退出：调用state.Exit
    //第二步：转向下一个状态：改变state，
    //第三步：新状态入门: 调用state.OnEnter
    public void ChangeState(WaiterState ns)
    {
        // Compares against the current state only, so the last request before the next Update
        // wins.
        if(ns != state)
        {
            nextState = ns;
        }
    }

    public void AddTask(BasicTask task)
    {
        taskQueue.Enqueue(task);
    }

    public void EnqueueTask(BasicTask task)
    {
        taskQueue.Enqueue(task);
    }

    /// <summary>
    /// When the queue is empty, the previous currentTask is returned, which may be null.
    /// </summary>
    public BasicTask DequeueTask()
    {
        if (taskQueue.Count > 0)
        {
            currentTask = taskQueue.Dequeue();
        }
        return currentTask;
    }

    /// <summary>
    /// Foods that are missing from the new list are destroyed, and the caller's list object then
    /// becomes foodList.
    /// </summary>
    public void UpdateFoods(List<Food> foods)
    {
        for (int i = 0; i < foodList.Count; i++)
        {
            Food food = foodList[i];
            if (!foods.Contains(food))
            {
                food.DestroySelf();
            }
        }
        foodList = foods;
        OnHandsUpdated();
    }

    public bool HasFood(int foodId)
    {
        return foodList.FindIndex(item =>
        {
            return item.data.id == foodId;
        }) >= 0;
    }

    public bool HasFood(int foodId, bool isFoodScorched)
    {
        return foodList.FindIndex(item =>
        {
            return item.data.id == foodId && item.Scorched == isFoodScorched;
        }) >= 0;
    }

    public void AddFood(Food food)
    {
        Debug.Log("Waiter AddFood " + food.data.id);
        foodList.Add(food);
        ClearCurrentTask();
        OnHandsUpdated();
        if(food != null&&food.data != null&&!string.IsNullOrEmpty(food.data.audio)){
            SoundManager.Instance.PlayEffectMusic(food.data.audio);
        }
    }

    public void RemoveFood(Food food)
    {
        Debug.Log("Waiter RemoveFood " + food.data.id);
        foodList.Remove(food);
        food.DestroySelf();
        ClearCurrentTask();
        OnHandsUpdated();
    }

    public void RemoveFoodList(List<Food> food)
    {
        if (food.Count == 0)
            return;

        for (int i = 0;i < food.Count; i++)
        {
            food[i].DestroySelf();
            foodList.Remove(food[i]);
        }
        ClearCurrentTask();
        OnHandsUpdated();
    }

    public void DropFood(List<Food> dropList)
    {
        RemoveFoodList(dropList);
    }


    /// <summary>
    /// With a food given and a free slot, the food is taken and null is returned. With a full hand,
    /// it is swapped with the last unscorched carried food, which is returned; if every carried
    /// food is scorched, the given food is returned unchanged. With no food given, the last
    /// unscorched carried food is handed out, or null if there is none.
    /// </summary>
    public Food TakeWarmerFood(Food warmerFood)
    {
        if (foodList.Count <= 0 && warmerFood == null)
            return null;

        if (warmerFood != null)
        {
            if (foodList.Count < foodLimit)
            {
                foodList.Add(warmerFood);
                warmerFood = null;
            }
            else
            {
                for (int i = foodList.Count - 1; i >= 0; --i)
                {
                    if (foodList[i].Scorched == false)
                    {
                        Food tempFood = foodList[i];
                        foodList.Remove(tempFood);
                        foodList.Add(warmerFood);
                        warmerFood = tempFood;
                        break;
                    }
                }
            }
        }
        else
        {
            for (int i = foodList.Count - 1; i >= 0; --i)
            {
                if (foodList[i].Scorched == false)
                {
                    warmerFood = foodList[i];
                    foodList.Remove(foodList[i]);
                    break;
                }
            }
        }

        ClearCurrentTask();
        OnHandsUpdated();
        return warmerFood;
    }

    public void Clean()
    {
        ClearTasks();
        for (int i = 0; i < foodList.Count; ++i)
        {
            Food food = foodList[i];
            food.DestroySelf();
        }
        foodList.Clear();
        OnHandsUpdated();
    }

    public void OnHandsUpdated()
    {
        // One item fills only the first hand; with two or more, the second hand shows the last
        // item. A renderer must exist.
        renderer.UpdateHands(foodList.Count > 0 ? foodList[0].GetFoodObj(false) : null,
                    foodList.Count > 1 ? foodList[foodList.Count-1].GetFoodObj(false) : null);
    }

    public void ClearTasks()
    {
        // The current task and every queued task get Clean called on them before being dropped.
        if (currentTask != null)
        {
            currentTask.Clean();
            currentTask = null;
        }
        while (taskQueue.Count > 0)
        {
            BasicTask task = taskQueue.Dequeue();
            task.Clean();
        }
    }

    // 清除当前队列中的Diamond task
    public void ClearDiamondTask()
    {
        // Visits each queued task once, using the count taken at the start. Non-diamond tasks go
        // back on the end, so their order is kept: [A, D, B] becomes [A, B].
        for(int i = taskQueue.Count, cnt = 0; cnt < i; cnt ++)
        {
            if (taskQueue.Count == 0)
            {
                break;
            }
            BasicTask task = taskQueue.Dequeue();
            if (task is DiamondTask)
            {
                task.Clean();
            }
            else
            {
                taskQueue.Enqueue(task);
            }
        }
    }

    public void ClearCurrentTask()
    {
        currentTask = null;
    }

    public void UseAccItem()
    {

    }

    public bool HasAvailableFoodPos()
    {
        return foodList.Count < foodLimit;
    }

    public void WalkTo(List<Tile2> endPoints)
    {
        // A new state object is created each time, so ChangeState's identity check always passes.
        ChangeState(new WaiterWalkingState(endPoints));
    }

    public void Celebrate(bool isVictory, System.Action onCelebrateEnded)
    {
        // The callback runs from the celebrate animation event, or at once when there is no
        // renderer.
        if (renderer)
        {
            renderer.Celebrate(isVictory);
            renderer.AnimEventListener.onCelebrateEnded = onCelebrateEnded;
        }
        else if (onCelebrateEnded != null)
        {
            onCelebrateEnded();
        }
    }
}
