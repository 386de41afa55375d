/*
 * Holds an inspector-assigned list of RectTransforms that guide code can fetch by index.
 */
using UnityEngine;

public class GuideNodes : MonoBehaviour
{
    public RectTransform[] m_Nodes = null;

    public RectTransform[] Nodes {
        get
        {
            return m_Nodes;
        }
    }

    /// <summary>
    /// Returns null for a missing array or an out-of-range index instead of throwing.
    /// </summary>
    public RectTransform GetNode(int idx)
    {
        if(m_Nodes != null && idx >=0 && idx < m_Nodes.Length)
        {
            return m_Nodes[idx];
        }

        return null;
    }

    
}
