/*
 * Tries children in order, one child per tick, until one succeeds.
 */
using System.Collections.Generic;
using UnityEngine;

public class BTreeSelectorNode : BTreeCompositeNode
{
    /// <summary>
    /// 当前子节点运行索引
    /// </summary>
    protected int m_RunningIndex = 0;

    public BTreeSelectorNode(string name) : base(name)
    {
        btType = BTreeType.Selector;
    }

    public static BTreeSelectorNode Create(string name, List<BTreeBaseNode> nodes)
    {
        var node = new BTreeSelectorNode(name);
        node.nodes = nodes;
        return node;
    }

    public override BTreeResult Execute(BTreeInput input, float dt)
    {
        //没有子节点，直接退出
        if (nodes == null || m_RunningIndex >= nodes.Count)
        {
            m_RunningIndex = 0;
            // Reached only after every child has failed. With two failing children: tick 1 is
            // RUNNING with index 1, tick 2 is RUNNING with index 2, and tick 3 returns FAILURE
            // with index 0.
            return BTreeResult.FAILURE;
        }

        var node = nodes[m_RunningIndex];

        var result = node.Run(input, dt);

        if (result == BTreeResult.SUCCESS) { m_RunningIndex = 0; return BTreeResult.SUCCESS; }//返回成功，直接退出
        if (result == BTreeResult.FAILURE) m_RunningIndex++; //返回失败，运行下一个子节点

        // RUNNING is returned after a failure as well, so the next child starts next tick. BREAK
        // or NONE keeps the same index and retries that child.
        return BTreeResult.RUNNING;
    }
}
