/*
 * Passes Run through to one wrapped node. With no wrapped node, it reports SUCCESS.
 */
using UnityEngine;

public class BTreeDecorateNode : BTreeBaseNode
{
    protected BTreeBaseNode node;

    public BTreeDecorateNode(string name) : base(name)
    {
        btType = BTreeType.Condition;
    }

    public static BTreeDecorateNode Create(string name, BTreeBaseNode node)
    {
        var result = new BTreeDecorateNode(name);
        result.node = node;
        return result;
    }

    public override BTreeResult Execute(BTreeInput input, float dt)
    {
        BTreeResult result = BTreeResult.SUCCESS;
        if (node != null)
            result = node.Run(input, dt);
        return result;
    }
}
