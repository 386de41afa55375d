/*
 * AICustomer is the input object handed to a behaviour tree. Each Update runs the root node
 * m_NodeAI with this object and the frame time. Build is empty here, so m_NodeAI stays null and
 * Update does nothing unless a subclass assigns it. The state field decides how outside calls are
 * handled: touches and forced leaves reach the wrapped Customer only while the state is AtBar.
 */
using UnityEngine;

public class AICustomer : BTreeInput
{
    public Customer                             customer = null;
    public CustomerState                        state = CustomerState.Invalid;
    public AimType                              aimType;

    public System.Action                        onLeaveBegan = null;
    public System.Action                        onLeaveEnded = null;
    public Movenumber                           number = null;

    protected BTreeBaseNode                     m_NodeAI = null;

    public void ChangeState(CustomerState state)
    {
        this.state = state;
    }
    
    public virtual void Start()
    {
        ChangeState(CustomerState.EnterRoom);
    }

    public virtual void Update(float dt)
    {
        if (m_NodeAI != null)
        {
            m_NodeAI.Run(this, dt);
        }
    }

    public virtual void Build()
    {

    }
    /// <summary>
    /// While the state is EnterRoom, the customer has not reached the bar yet. It frees its queue
    /// number, switches to Leave and resets the tree, so the tree is run again from its start. At
    /// the bar the Customer decides and its result is returned. Any other state refuses with false.
    /// </summary>
    public virtual bool ForceLeave(bool isAngry)
    {
        if (state == CustomerState.EnterRoom)
        {
            if (number != null)
            {
                number.Reset();
            }
            ChangeState(CustomerState.Leave);
            m_NodeAI.Reset();
            return true;
        }
        if (state == CustomerState.AtBar && customer != null)
        {
            return customer.ForceLeave(isAngry);
        }
        return false;
    }
    public virtual bool OnTouchBegan(Vector3 worldPosition)
    {
        if (state == CustomerState.AtBar && customer != null)
        {
            return customer.OnTouchBegan(worldPosition);
        }
        return false;
    }
    public virtual bool OnTouchEnded(Vector3 worldPosition)
    {
        if (state == CustomerState.AtBar && customer != null)
        {
            return customer.OnTouchEnded(worldPosition);
        }
        return false;
    }
}
