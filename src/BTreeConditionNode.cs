using UnityEngine;

/// <summary>
/// If/else node. The judge action picks the true or false branch, and whichever node is mid-run is
/// kept in curNode so RUNNING resumes it next tick.
/// </summary>
public class BTreeConditionNode : BTreeBaseNode
{
    private BTreeActionNode judgeNode;
    private BTreeBaseNode trueNode;
    private BTreeBaseNode falseNode;

    /// <summary>
    /// Null between activations; otherwise it holds the judge or the chosen branch that last
    /// returned RUNNING.
    /// </summary>
    private BTreeBaseNode curNode;

    public BTreeConditionNode(string name) : base(name)
    {
        btType = BTreeType.Condition;
    }

    public static BTreeConditionNode Create(string name, BTreeActionNode judgeNode, BTreeBaseNode trueNode, BTreeBaseNode falseNode)
    {
        var node = new BTreeConditionNode(name);
        node.judgeNode = judgeNode;
        node.trueNode = trueNode;
        node.falseNode = falseNode;
        return node;
    }

    public BTreeConditionNode Clone()
    {
        // The clone shares the same judge and branch instances, and with them their run state.
        return Create(name, judgeNode, trueNode, falseNode);
    }

    public override BTreeResult Execute(BTreeInput input, float dt)
    {
        var result = BTreeResult.SUCCESS;

        if (curNode == null)
            curNode = judgeNode;

        if (curNode == judgeNode && curNode != null)
        {
            // While the judge returns RUNNING, the judge stays current and the branches are not
            // touched.
            result = curNode.Run(input, dt);
            if (result == BTreeResult.RUNNING)
            {
                return result;
            }
            else if (result == BTreeResult.SUCCESS)
            {
                curNode = trueNode;
                // A missing branch counts as FAILURE, and curNode stays null, so the block below
                // is skipped.
                if (curNode == null)
                    result = BTreeResult.FAILURE;
            }
            else if (result == BTreeResult.FAILURE)
            {
                curNode = falseNode;
                if (curNode == null)
                    result = BTreeResult.FAILURE;
            }
            else
            {
                // Any other judge result, such as BREAK or NONE, ends this activation and is
                // returned as it is.
                curNode = null;
            }
        }

        if (curNode != null)
        {
            // The chosen branch runs in the same tick the judge finished. If it returns RUNNING,
            // later ticks resume it without judging again.
            result = curNode.Run(input, dt);
            if (result != BTreeResult.RUNNING)
                curNode = null;
        }

        return result;
    }
}
