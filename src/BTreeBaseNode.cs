/*
 * Base node for every tree node. Run wraps the overridable Execute with one OnEnter per activation
 * and one OnExit per finish, and m_State records whether an activation is still in progress.
 */
using UnityEngine;

public class BTreeBaseNode
{
    protected BTreeType btType;

    /// <summary>
    /// 名字
    /// </summary>
    protected string name = string.Empty;

    /// <summary>
    /// NONE means the node is idle, so the next Run calls OnEnter; RUNNING means an activation is
    /// still open.
    /// </summary>
    public BTreeResult m_State = BTreeResult.NONE;

    public BTreeBaseNode(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// Every non-RUNNING result ends the activation, including FAILURE, BREAK and NONE. For
    /// example, RUNNING, RUNNING, SUCCESS calls OnEnter on the first tick and OnExit on the third.
    /// </summary>
    public BTreeResult Run(BTreeInput input, float dt)
    {
        if (m_State == BTreeResult.NONE)
        {
            OnEnter(input);
            m_State = BTreeResult.RUNNING;
        }

        var result = Execute(input, dt);
        if (result != BTreeResult.RUNNING)
        {
            OnExit(input);
            m_State = BTreeResult.NONE;
        }
        return result;
    }

    /// <summary>
    /// 进入前
    /// </summary>
    public virtual void OnEnter(BTreeInput input)
    {

    }

    /// <summary>
    /// 执行
    /// </summary>
    public virtual BTreeResult Execute(BTreeInput input, float dt)
    {
        return BTreeResult.SUCCESS;
    }

    /// <summary>
    /// 退出后
    /// </summary>
    public virtual void OnExit(BTreeInput input)
    {

    }

    public virtual void Reset()
    {

    }
}
