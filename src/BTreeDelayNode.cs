/*
 * A behaviour-tree node that returns RUNNING until frame time adds up to period, then returns
 * SUCCESS once and starts counting again.
 */
using UnityEngine;

public class BTreeDelayNode : BTreeBaseNode
{
    protected float period;
    protected float timer;

    public BTreeDelayNode(string name) : base(name) { }

    public static BTreeDelayNode Create(string name, float period)
    {
        BTreeDelayNode node = new BTreeDelayNode(name);
        node.period = period;
        return node;
    }

    public override BTreeResult Execute(BTreeInput input, float dt)
    {
        timer += dt;
        if (timer >= period)
        {
            // Any time past period is dropped.
            timer = 0f;
            return BTreeResult.SUCCESS;
        }
        return BTreeResult.RUNNING;
    }
}
