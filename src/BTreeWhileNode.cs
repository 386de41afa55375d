using UnityEngine;

/// <summary>
/// Loop node. Each iteration runs the judge and, on SUCCESS, runs the action in the same tick. A
/// BREAK from the action ends the loop with returnType.
/// </summary>
public class BTreeWhileNode : BTreeBaseNode
{
    private BTreeActionNode judgeNode;
    private BTreeBaseNode actionNode;

    private BTreeBaseNode curNode;

    /// <summary>
    /// The value reported when the action returns BREAK. It defaults to SUCCESS.
    /// </summary>
    private BTreeResult returnType = BTreeResult.SUCCESS;

    public BTreeWhileNode(string name) : base(name)
    {
        btType = BTreeType.While;
    }

    public static BTreeWhileNode Create(string name, BTreeActionNode judgeNode, BTreeBaseNode actionNode, BTreeResult returnType = BTreeResult.SUCCESS)
    {
        var node = new BTreeWhileNode(name);
        node.judgeNode = judgeNode;
        node.actionNode = actionNode;
        node.returnType = returnType;
        return node;
    }

    public override BTreeResult Execute(BTreeInput input, float dt)
    {
        var result = BTreeResult.SUCCESS;

        if (curNode == null)
            curNode = judgeNode;

        if (curNode == judgeNode && curNode != null)
        {
            result = curNode.Run(input, dt);
            if (result == BTreeResult.RUNNING)
            {
                return result;
            }
            else if (result == BTreeResult.SUCCESS)
            {
                curNode = actionNode;
                // If actionNode is null, this RUNNING is returned and the judge runs again next
                // tick.
                result = BTreeResult.RUNNING;
            }
            else if (result == BTreeResult.FAILURE)
            {
                // A failed judge ends the loop normally with SUCCESS.
                result = BTreeResult.SUCCESS;
                curNode = null;
            }
            else
            {
                curNode = null;
            }
        }

        if (curNode != null)
        {
            result = curNode.Run(input, dt);

            // curNode is cleared after every action tick, even RUNNING, so the judge runs again
            // before each further action tick. Any result other than BREAK keeps the loop RUNNING.
            curNode = null;
            if (result != BTreeResult.BREAK)
                result = BTreeResult.RUNNING;
            else
                result = returnType;
        }

        return result;
    }
}
