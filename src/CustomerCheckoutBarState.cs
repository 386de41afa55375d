public partial class Customer
{
    /// 已结账
    public class CustomerCheckoutBarState : CustomerBarState
    {
        /// <summary>
        /// Always true here, as in the checkouting state.
        /// </summary>
        public override bool IsCheckedout()
        {
            return true;
        }
    }
}
