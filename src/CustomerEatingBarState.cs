public partial class Customer
{
    /// <summary>
    /// 吃饭中(仍可继续上菜), 吃完的动画事件回到Ordered。
    /// </summary>
    public class CustomerEatingBarState : CustomerOrderedBarState
    {
        public override void OnEnter(Customer customer)
        {
            // Hooks the eat-end animation event to OnEaten before starting the animation, so the
            // end is not missed.
            customer.renderer.AnimEventListener.onEatEnded = customer.OnEaten;
            customer.renderer.Eat();
        }

        public override void OnExit(Customer customer)
        {
            // The renderer may already be gone on exit.
            if (customer.renderer != null)
            {
                customer.renderer.AnimEventListener.onEatEnded = null;
            }
        }
    }
}
