/*
 * A RoleRenderer that adds one scene reference for waiters.
 */
using UnityEngine;

public class WaiterRenderer : RoleRenderer
{
    /// 道具特效(魔法鞋等)的挂点
    public GameObject m_EffectObject;
}
