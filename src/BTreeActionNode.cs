/*
 * Wraps a caller-supplied delegate as a leaf node, so a plain function becomes a tree action; the
 * delegate's result is passed straight back through Run.
 */
using UnityEngine;

public class BTreeActionNode : BTreeBaseNode
{
    public delegate BTreeResult BTreeAction(BTreeInput input, float dt);

    private BTreeAction m_Function;

    public BTreeActionNode(string name) : base(name)
    {
        btType = BTreeType.Action;
    }

    public static BTreeActionNode Create(string name, BTreeAction function)
    {
        var act = new BTreeActionNode(name);
        // The delegate is assigned after construction; the public constructor alone leaves it
        // null, and Execute then returns FAILURE.
        act.m_Function = function;
        return act;
    }

    public BTreeActionNode Clone()
    {
        // The clone gets the same delegate, so it shares any state the delegate captures.
        var act = Create(name, m_Function);
        return act;
    }

    public override BTreeResult Execute(BTreeInput input, float dt)
    {
        var result = BTreeResult.FAILURE;
        if (m_Function != null)
            result = m_Function.Invoke(input, dt);
        return result;
    }
}
