/*
 * Base for nodes that own an ordered list of children, which subclasses walk in their Execute.
 */
using System.Collections.Generic;
using UnityEngine;

public class BTreeCompositeNode : BTreeBaseNode
{
    protected List<BTreeBaseNode> nodes = new List<BTreeBaseNode>();

    public BTreeCompositeNode(string name) : base(name)
    {
        btType = BTreeType.Composite;
    }
}
