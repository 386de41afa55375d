using System.Collections.Generic;
using UnityEngine;

public class BTreeParallelNode : BTreeCompositeNode
{
    public BTreeParallelNode(string name) : base(name)
    {
        btType = BTreeType.Parallel;
    }

    public static BTreeParallelNode Create(string name, List<BTreeBaseNode> nodes)
    {
        var node = new BTreeParallelNode(name);
        node.nodes = nodes;
        return node;
    }

    public override BTreeResult Execute(BTreeInput input, float dt)
    {
        var result = BTreeResult.SUCCESS;
        if (nodes == null)
            return result;

        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            if (node.m_State == BTreeResult.RUNNING)
            {
                var ret = node.Run(input, dt);
                if (ret == BTreeResult.RUNNING)
                    result = ret;
            }
        }

        return result;
    }
}
