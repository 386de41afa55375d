/*
 * Waiter task for a tapped cooker: the waiter walks to one of the area's ses tiles and clears the
 * click mark. The task succeeds only if BeginCook accepts the waiter. Its constructor counts a
 * valid player action.
 */
using System.Collections.Generic;

/// 点击厨具: 服务员走到厨具的服务格子后操作厨具(放入食材/开始烹饪/取出食物)
public class CookTask : BasicTask
{
    protected AreaBase area;

    public CookTask(Waiter executor, AreaBase area) : base(executor)
    {
        this.area = area;
        CheckIncValidAction();
    }

    public override TaskResult Start()
    {
        Content content = area.CookContent;
        // Fails when the area has no cooker left.
        if (content == null)
        {
            return TaskResult.FAILURE;
        }
        content.RemoveClickCheck();
        return content.BeginCook(executor) ? TaskResult.SUCCESS : TaskResult.FAILURE;
    }

    public override List<Tile2> GetServiceTiles()
    {
        return area.data.ses;
    }

    public override void Clean()
    {
        base.Clean();
        if (area.CookContent != null)
        {
            area.CookContent.RemoveClickCheck();
        }
    }
}
