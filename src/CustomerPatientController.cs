/*
 * Follows a target and keeps its sorting group one order above whatever order callers assign.
 */
using UnityEngine;

public class CustomerPatientController : FollowTargetLite
{
    public UnityEngine.Rendering.SortingGroup m_Group;

    public int SortedOrder
    {
        set
        {
            if (m_Group != null)
            {
                m_Group.sortingOrder = value + 1;
            }
        }
    }
}
