/*
 * Runs children in order, one child per tick, and needs each to succeed before moving on.
 */
using System.Collections.Generic;
using UnityEngine;

public class BTreeSequenceNode : BTreeCompositeNode
{
    /// <summary>
    /// 当前子节点运行索引
    /// </summary>
    protected int m_RunningIndex = 0;

    public BTreeSequenceNode(string name) : base(name)
    {
        btType = BTreeType.Sequence;
    }

    public static BTreeSequenceNode Create(string name, List<BTreeBaseNode> nodes)
    {
        var node = new BTreeSequenceNode(name);
        node.nodes = nodes;
        return node;
    }

    public static BTreeSequenceNode Create(string name, params BTreeBaseNode[] nodes)
    {
        // The params overload copies the array into a new list. The list overload keeps the
        // caller's list itself.
        return Create(name, new List<BTreeBaseNode>(nodes));
    }

    public BTreeSequenceNode Clone()
    {
        // The clone shares this node's children list and the child nodes in it, not copies.
        return Create(name, nodes);
    }

    public override BTreeResult Execute(BTreeInput input, float dt)
    {
        //没有子节点，直接退出
        if (nodes == null || m_RunningIndex >= nodes.Count)
        {
            m_RunningIndex = 0;
            // SUCCESS comes one tick after the last child succeeds. With three succeeding
            // children, ticks 1 to 3 return RUNNING and tick 4 returns SUCCESS.
            return BTreeResult.SUCCESS;
        }

        var node = nodes[m_RunningIndex];

        var result = node.Run(input, dt);

        // FAILURE and BREAK return without changing m_RunningIndex.
        if (result == BTreeResult.FAILURE) return BTreeResult.FAILURE;//返回失败，直接退出
        if (result == BTreeResult.BREAK) return BTreeResult.BREAK;//返回中断，直接退出
        if (result == BTreeResult.SUCCESS) m_RunningIndex++;//返回成功，运行下一个子节点

        return BTreeResult.RUNNING;
    }
}
