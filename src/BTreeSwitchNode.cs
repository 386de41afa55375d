using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Multi-way branch. A delegate yields a key of type T, and the key selects a child from a
/// dictionary; that child then runs on later ticks until it finishes.
/// </summary>
public class BTreeSwitchNode<T> : BTreeBaseNode where T : struct
{
    public delegate T BTreeSwitchAction(BTreeInput input, float dt);

    /// <summary>
    /// Null when no case is chosen. Reset also clears it from outside.
    /// </summary>
    protected BTreeBaseNode curNode;
    protected BTreeSwitchAction valueAction;
    protected Dictionary<T, BTreeBaseNode> caseNodeMap = new Dictionary<T, BTreeBaseNode>();

    public BTreeSwitchNode(string name) : base(name)
    {
        btType = BTreeType.Switch;
    }

    public static BTreeSwitchNode<T> Create(string name, BTreeSwitchAction valueAction, Dictionary<T, BTreeBaseNode> caseNodeMap)
    {
        var result = new BTreeSwitchNode<T>(name);
        result.valueAction = valueAction;
        result.caseNodeMap = caseNodeMap;
        return result;
    }

    public override BTreeResult Execute(BTreeInput input, float dt)
    {
        var result = BTreeResult.NONE;

        if (curNode == null)
        {
            // A key with no entry leaves curNode null and gives FAILURE, and the next tick looks
            // up a new key.
            var value = valueAction(input, dt);
            caseNodeMap.TryGetValue(value, out curNode);
            if (curNode != null)
            {
                // Choosing a case takes a tick by itself, so the chosen child first runs on the
                // next tick.
                result = BTreeResult.RUNNING;
            }
            else
            {
                result = BTreeResult.FAILURE;
            }
        }
        else if (curNode != null)
        {
            result = curNode.Run(input, dt);
            // Any non-RUNNING result clears the choice, so the next tick calls valueAction again.
            if (result != BTreeResult.RUNNING)
                curNode = null;
        }
        else
        {

        }

        return result;
    }

    public override void Reset()
    {
        curNode = null;
    }
}
