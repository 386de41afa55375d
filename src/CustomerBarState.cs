/*
 * Declares the base for customer behaviour states, with empty hooks that Customer.ChangeState
 * calls on exit and entry and a per-tick Update. IsCheckedout defaults to false and OnServed only
 * logs, so subclasses override what they need.
 */
using UnityEngine;

public partial class Customer
{
    public abstract class CustomerBarState
    {
        public virtual void OnEnter(Customer customer)
        {
        }
        public virtual void OnExit(Customer customer)
        {
        }

        public virtual void Update(Customer customer, float dt)
        {
        }

        public virtual bool IsCheckedout()
        {
            return false;
        }

        ///自己可以。customer的常规操作，让customer自己去处理，我门让customer的State去处理
        public virtual void OnAvatarClicked(Customer customer)
        {
        }

        public virtual void OnServed(Customer customer, Waiter waiter)
        {
            Debug.Log("CustomerBarState.OnServed");
        }
    }
}
