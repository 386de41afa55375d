/// 烧焦: 食物变成焦的, 计入关卡结果(不烧焦目标)并通知引导
public class MethodBurnState : MethodState
{
    public override MethodStateType GetCurrentStateType()
    {
        return MethodStateType.Burn;
    }

    public override void OnEnter(Methods methods)
    {
        // Restarts the timer that Burning is driven from.
        methods.ElapsedTime = 0;
        methods.BurnDone();

        LevelManager level = LevelManager.Instance;
        GameBehaviour behaviour = level.GetGameBehaviour();
        // Without a game behaviour or statistics object those counts are skipped, but the burn
        // event below still fires.
        if (behaviour != null)
        {
            LevelResult result = behaviour.GetLevelResult();
            result.BurnFoodCount++;
            result.BurnContent = methods.content;
        }
        if (level.StatisticData != null)
        {
            level.StatisticData.burned_food_count++;
        }

        // Listeners get both the cooker content and the output food id.
        FoodBurnEvent burnEvent = EventManager.Instance.Trigger<FoodBurnEvent>();
        burnEvent.content = methods.content;
        burnEvent.foodId = methods.OutputId;
        burnEvent.Trigger();
    }

    public override void OnExecute(Methods methods, float dt)
    {
        // This state requests no next state; every tick just goes to Burning, with no IsCurrent
        // check.
        methods.Burning(dt);
    }
}
