/*
 * Ticks all children together each frame and reports RUNNING until every child has finished once;
 * then it resets.
 */
using System.Collections.Generic;
using UnityEngine;

public class BTreeParallelNode : BTreeCompositeNode
{
    /// <summary>
    /// Children matched here by reference skip later ticks. A node listed twice runs only once per
    /// tick after it finishes.
    /// </summary>
    protected List<BTreeBaseNode> m_FinishedNodes = new List<BTreeBaseNode>();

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
        // The children's own SUCCESS or FAILURE values are ignored. Once none is running, the
        // result is SUCCESS, and an empty list succeeds at once.
        var result = BTreeResult.SUCCESS;
        if (nodes == null)
            return result;

        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            if (!m_FinishedNodes.Contains(node))
            {
                var ret = node.Run(input, dt);
                if (ret == BTreeResult.RUNNING)
                    result = ret;
                else
                    m_FinishedNodes.Add(node);
            }
        }

        if (result != BTreeResult.RUNNING)
            m_FinishedNodes.Clear();
        return result;
    }
}
