/*
 * Static leaf actions and conditions for the customer behaviour tree, each taking the tree input
 * and the frame time. Most of them cast the input to AICustomer and act on its wrapped Customer.
 * RUNNING asks the tree to call the same leaf again on the next tick, SUCCESS lets it move on, and
 * FAILURE ends a condition. One-shot starters are paired with pollers that wait for the effect to
 * finish: StandupAction with StandupEndedAction, Disappear with DisappearEnded, and OnBorn with
 * WaitBorn. WalkOutRoom and WalkToBar only plan a path, and WalkToAim then walks it one step per
 * tick.
 */
using UnityEngine;

public class AICustomerAction
{
    /// <summary>
    /// The area's Leave is skipped when the customer still needs to check out. The customer's own
    /// reference to the area is cleared in both cases, so later leaves see a null dineArea.
    /// </summary>
    public static BTreeResult StandupAction(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        customer.customer.Standup();
        if(!customer.customer.NeedCheckout())
        {
            customer.customer.dineArea.Leave();
        }
        customer.customer.dineArea = null;
        return BTreeResult.SUCCESS;
    }
    public static BTreeResult StandupEndedAction(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        if(customer.customer.IsStandupEnded())
        {
            return BTreeResult.SUCCESS;
        }
        return BTreeResult.RUNNING;
    }
    //leave aim
    public static BTreeResult WalkOutRoom(BTreeInput input, float dt)
    {
        // Returns SUCCESS as soon as the path to the exit is planned and the walk timer is zeroed.
        // The actual movement happens through WalkStep, as in WalkToAim.
        AICustomer aiCustomer = input as AICustomer;
        Tile2 exit = aiCustomer.customer.GetExit();
        aiCustomer.customer.FindPath(exit);
        aiCustomer.customer.walkingTime = 0.0f;
        aiCustomer.customer.OnLeaveBegan();

        return BTreeResult.SUCCESS;
    }
    public static BTreeResult Disappear(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        customer.customer.Disappear();
        return BTreeResult.SUCCESS;
    }
    public static BTreeResult DisappearEnded(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        if(customer.customer.IsDisappearEnded())
        {
            return BTreeResult.SUCCESS;
        }
        return BTreeResult.RUNNING;
    }

    // walk to aim
    public static BTreeResult WalkToAim(BTreeInput input, float dt)
    {
        // dt is the frame time passed down from AICustomer.Update through the tree.
        AICustomer customer = input as AICustomer;
        // 如果在行走, 啥都不做
        // 如果到位, 停下来, 做下一个命令
        if(customer.customer.WalkStep(dt))
        {
            return BTreeResult.SUCCESS;
        }
        return BTreeResult.RUNNING;
    }
    // decrease the aim's patience 
    public static BTreeResult DecPatience(BTreeInput input, float dt)
    {
        // Succeeds only while the patience value returned is above zero. A result of exactly 0
        // already counts as used up and gives FAILURE.
        AICustomer customer = input as AICustomer;
        if(customer.customer.DecPatience(dt) > 0.0f)
        {
            return BTreeResult.SUCCESS;
        }
        return BTreeResult.FAILURE;
    }
    // if need checkout
    public static BTreeResult NeedCheckout(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        if(customer.customer.NeedCheckout())
        {
            return BTreeResult.SUCCESS;
        }
        return BTreeResult.FAILURE;
    }
    public static BTreeResult AskToCheckout(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        customer.customer.AskToCheckout();
        return BTreeResult.SUCCESS;
    }
    public static BTreeResult IsWaitCheckout(BTreeInput input, float dt)
    {
        // The result is inverted: SUCCESS while the customer is still waiting to be checked out,
        // FAILURE once checkout is done.
        AICustomer customer = input as AICustomer;
        if(customer.customer.IsCheckedout())
        {
            return BTreeResult.FAILURE;
        }
        return BTreeResult.SUCCESS;
    }
    public static BTreeResult CancelOrder(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        customer.customer.CancelOrder();
        return BTreeResult.SUCCESS;
    }
    //the aim try to change destination to the bar
    public static BTreeResult WalkToBar(BTreeInput input, float dt)
    {
        // Keeps returning RUNNING until a queue number with an assigned area exists. The area is
        // copied onto the customer before FindPath, because the path target is read from
        // customer.dineArea.
        AICustomer aiCustomer = input as AICustomer;
        // 如果aiCustomer已经有Area, 则发送Order
        if(aiCustomer.number != null && aiCustomer.number.dineArea != null)
        {
            aiCustomer.number.dineArea.Order();
            aiCustomer.customer.dineArea = aiCustomer.number.dineArea;
            aiCustomer.customer.FindPath(aiCustomer.customer.dineArea.data.p);
            return BTreeResult.SUCCESS;
        }
        return BTreeResult.RUNNING;
    }
    public static BTreeResult ArrivedBar(BTreeInput input, float dt)
    {
        AICustomer aiCustomer = input as AICustomer;
        // Releases the queue number's bUsing flag on arrival. The area is told before the customer
        // sits. Without an area, only the flag is released, and the leaf still succeeds.
        if(aiCustomer.number != null)
        {
            aiCustomer.number.bUsing = false;
        }
        // notify area
        if(aiCustomer.customer.dineArea != null)
        {
            aiCustomer.customer.dineArea.Sit();
            aiCustomer.customer.Sit();
        }
        return BTreeResult.SUCCESS;
    }
    public static BTreeResult OnBorn(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        Tile2 entrance = customer.customer.GetEntrance();
        customer.customer.OnBorn(entrance);
        return BTreeResult.SUCCESS;
    }
    public static BTreeResult WaitBorn(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        // A null renderer means the spawn started by OnBorn has not finished yet, so the leaf
        // polls until it is set.
        if(customer.customer.renderer == null)
        {
            return BTreeResult.RUNNING;
        }
        return BTreeResult.SUCCESS;
    }

    /// <summary>
    /// OnThinkBegan, OnThinking and OnThinkEnded do nothing and succeed at once, so a sequence
    /// passes straight through them.
    /// </summary>
    public static BTreeResult OnThinkBegan(BTreeInput input, float dt)
    {
        return BTreeResult.SUCCESS;
    }
    public static BTreeResult OnThinking(BTreeInput input, float dt)
    {
        return BTreeResult.SUCCESS;
    }
    public static BTreeResult OnThinkEnded(BTreeInput input, float dt)
    {
        return BTreeResult.SUCCESS;
    }
    public static BTreeResult OnOrder(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        customer.customer.Order();
        return BTreeResult.SUCCESS;
    }
    public static BTreeResult CheckOrder(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        // An empty order gives FAILURE. Any ordered item gives SUCCESS.
        return customer.customer.IsOrderEmpty() ? BTreeResult.FAILURE : BTreeResult.SUCCESS;
    }
    public static BTreeResult IsEating(BTreeInput input, float dt)
    {
        AICustomer customer = input as AICustomer;
        if(customer.customer.IsEating())
        {
            return BTreeResult.SUCCESS;
        }
        return BTreeResult.FAILURE;
    }
}
