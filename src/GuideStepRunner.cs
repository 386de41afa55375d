/*
 * Level-specific step runner. OnStepBegan performs the step's action: it spawns a guide customer
 * or points the mask at a point, cooker, customer panel, bill or order. IsFinished is polled to
 * check the step's trigger against live game state, and OnStepEnded undoes per-step effects. It
 * reads and writes LevelGuider state (AI is set here for Customer steps, burnEvent is set by the
 * guider), so it casts the guider it is given to LevelGuider. content and bill carry the targeted
 * cooker and bill between these hooks.
 */
using UnityEngine;

public class GuideStepRunner : BaseGuideStepRunner
{
    //for cooker
    Content content;
    //for bill
    CustomerBill bill;

    public GuideStepRunner(TableGuideStep step) :base(step)
    {
        
    }

    /// <summary>
    /// Each listed trigger type checks its own game condition. Any other type falls through to
    /// stepFinished, which OnStepEvent sets on a matching tap.
    /// </summary>
    public override bool IsFinished(BaseGuider baseGuider)
    {
        LevelGuider guider = baseGuider as LevelGuider;
        //检查是否完成
        if (step.triggerType == GuideTriggerType.Touch)
        {
            // A Touch trigger counts as met as soon as it is polled.
            return true;
        }else if(step.triggerType == GuideTriggerType.NotHasFood || step.triggerType == GuideTriggerType.HasFood)
        {
            //检测厨师是否接取了制作任务
            Waiter waiter = LevelManager.Instance.GetWaiter();
            // With no waiter, the branch falls through to the stepFinished result at the end.
            if (waiter != null)
            {
                int foodId = 0;
                // triggerValue is a food id, or "burn" for the food of the burn event that started
                // this guide. "burn" parses to 0, so foodId comes from burnEvent and isBurn is
                // set.
                int.TryParse(step.triggerValue, out foodId);
                bool isBurn = false;
                if(foodId <= 0 && guider.burnEvent != null && step.triggerValue == "burn")
                {
                    foodId = guider.burnEvent.foodId;
                    isBurn = true;
                }
                if (step.triggerType == GuideTriggerType.HasFood)
                {
                    return waiter.HasFood(foodId, isBurn);
                }else{
                    return !waiter.HasFood(foodId, isBurn);
                }
            }

        }else if(step.triggerType == GuideTriggerType.BillReady)
        {
            //检测顶部bill是否制作完成
            bill = LevelManager.Instance.GetFirstBill();
            if (bill != null && bill.IsReady())
            {
                return true;
            }

            return false;

        }else if(step.triggerType == GuideTriggerType.CustomerExit)
        {
            // With no guide customer left there is nothing to wait for, so the step counts as
            // done.
            if (guider.AI == null || guider.AI.customer == null)
            {
                return true;
            }

            if (guider.AI.state == CustomerState.OutRoom)
            {
                return true;
            }

            return false;
        }else if(step.triggerType == GuideTriggerType.OrderChange)
        {
            // With no guide customer left there is nothing to wait for, so the step counts as
            // done.
            if (guider.AI == null || guider.AI.customer == null)
            {
                return true;
            }

            // Done once the customer is at the bar and in its order state.
            if (guider.AI.state == CustomerState.AtBar)
            {
                if(guider.AI.customer.IsOrderState())
                {
                    return true;
                }
            }

            return false;
        }else if(step.triggerType == GuideTriggerType.CookerFinished)
        {
            int id = 0;
            // triggerValue is the cooker id; the step is done once that cooker's current method
            // has output.
            int.TryParse(step.triggerValue, out id);

            content = LevelManager.Instance.GetMap().FindCooker(id);
            if (content != null)
            {
                if(content.currentMethod != null && content.currentMethod.HaveOutput())  
                {
                    return true;
                }
            }
            else
            {
                Debug.LogError("Error: Guide cooker NOT found. id = " + step.triggerValue);
            }
            
            return false;
        }

        return stepFinished;
    }

    public override void OnStepBegan(BaseGuider baseGuider)
    {
        LevelGuider guider = baseGuider as LevelGuider;

        // Spawns the scripted customer and stores it in guider.AI, which later mask steps and
        // trigger checks read.
        if(step.actionType == GuideActionType.Customer)
        {
            var manager = LevelManager.Instance.GetGameBehaviour().GetCustomerManager();
            CustomerConfig config = CustomerConfig.Parse(step.actionValue);
            guider.AI = manager.CreateGuideCustomer(config.customerType, config.posIndex, config.foodId);
                
        }else if(step.actionType == GuideActionType.MaskPoint)
        {
            GuideMaskConfig maskConfig = GuideMaskConfig.Parse(step.actionValue);
            guider.GuidePoint(maskConfig.center, step.maskRadius, step.hasArrow, step.maskRadius == 0 ? true : false);
        }else if(step.actionType == GuideActionType.MaskCooker)
        {
            int foodId = 0;
            // actionValue is a cooker id, or "burn" or "garbage" (both parse to 0) to target the
            // burnt content or the content FindGarbage returns. Those words are only used while a
            // burn event is set.
            int.TryParse(step.actionValue, out foodId);
            if (foodId <= 0 && guider.burnEvent != null)
            {
                //查找burn
                if (step.actionValue == "burn")
                {
                    content = guider.burnEvent.content;
                }
                else if (step.actionValue == "garbage")
                {
                    content = LevelManager.Instance.GetMap().FindGarbage();
                }
            }

            // content starts null because each step gets a new runner, so this id lookup is the
            // fallback when no burn or garbage target was chosen.
            if(content == null)
            {
                content = LevelManager.Instance.GetMap().FindCooker(foodId);
            }

            if (content != null)
            {
                // Points at the content's check child when it has one, else at the content itself.
                Vector3 worldPoint = content.transform.position;
                if (content.check != null)
                {
                    worldPoint = content.check.transform.position;
                }
                // Marks the content as guided. For HasFood steps it also records the expected
                // food, e.g. triggerValue "3" sets GuideFood 3; a non-number gives 0, since
                // TryParse overwrites the -1.
                content.IsGuide = true;
                guider.GuidePoint(worldPoint, step.maskRadius, step.hasArrow);
                if(step.triggerType == GuideTriggerType.HasFood)
                {
                    int tmpFood = -1;
                    int.TryParse(step.triggerValue, out tmpFood);
                    content.GuideFood = tmpFood;
                }
            }
            else
            {
                Debug.LogError("Error: Guide mask cooker NOT found. id = " + step.actionValue);
            }            
        }else if(step.actionType == GuideActionType.MaskIcon)
        {
            //需要阴影高亮的客户svo面板
            if (guider.AI != null && guider.AI.customer != null)
            {
                Vector3 centerPoint = guider.AI.customer.GetCustomerCenter();
                guider.GuidePoint(centerPoint, step.maskRadius, step.hasArrow);
            }
        }else if(step.actionType == GuideActionType.MaskBillAuto)
        {
            //需要阴影高亮的看板制作完成小费倒计时
            bill = LevelManager.Instance.GetFirstBill();
            // Only a bill that is already ready gets highlighted; otherwise nothing is pointed at.
            if (bill != null && bill.IsReady())
            {
                Vector3 centerPoint = bill.Position;
                guider.GuidePoint(centerPoint, step.maskRadius, step.hasArrow);
                //防止触发点击关闭看板，以免被收银台截获，只允许一个监听onClick
                bill.IsAutoClaim = false;
            }
            
        }else if(step.actionType == GuideActionType.MaskOrder)
        {
            //需要阴影高亮的订单客户订单面板
            if (guider.AI != null && guider.AI.customer != null)
            {
                Vector3 centerPoint = guider.AI.customer.GetOrderFramePosition();
                guider.GuidePoint(centerPoint, step.maskRadius, step.hasArrow);
            }
        }
        
        //显示对话
        if (!string.IsNullOrEmpty(step.dialogText))
        {
            guider.GuideDialog.ShowDialog(step.dialogText, step.dialogPos, step.hasNext);
            // A dialog with no active mask behind it gets an opaque overlay with a zero-radius
            // hole.
            if (!guider.GMask.gameObject.activeSelf)
            {
                guider.GMask.ChangeTarget(Vector2.zero, 0);
            }
        }
    }

    public override void OnStepEnded(BaseGuider baseGuider)
    {
        LevelGuider guider = baseGuider as LevelGuider;
        if (content != null)
        {
            content = null;
        }
        //清理看板引导对象
        if (step.actionType == GuideActionType.MaskBillAuto)
        {
            //需要阴影高亮的看板制作完成小费倒计时
            bill = LevelManager.Instance.GetFirstBill();
            // Closes whatever bill is now first, since auto-claim was turned off on the
            // highlighted bill during the step.
            if (bill != null)
            {
                bill.CloseBill();
                bill = null;
            }
        }

        if(step.triggerType == GuideTriggerType.HasFood || step.triggerType == GuideTriggerType.NotHasFood)
        {
            // Food steps end by clearing the waiter's tasks.
            LevelManager.Instance.GetWaiter().ClearTasks();
        }
    }

    public override void OnStepEvent(BaseGuider baseGuider, GuideEvent msg)
    {
        // Only TouchAny or TouchMask events matching this step's triggerType mark it finished;
        // other matching events are ignored here.
        if(step.triggerType == (int)msg.trigger)
        {
            if (msg.trigger == GuideStepTriggerType.TouchAny ||
                msg.trigger == GuideStepTriggerType.TouchMask)
            {
                stepFinished = true;
            }
           
        }
    }
}
