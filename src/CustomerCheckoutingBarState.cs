public partial class Customer
{
    /// <summary>
    /// 结账: 按上菜的价格和剩余耐心在餐桌上留下账单, 账单收取后才释放餐桌。
    /// </summary>
    public class CustomerCheckoutingBarState : CustomerBarState
    {
        /// <summary>
        /// Hides the order frame and check, then creates the bill; the bill registers itself with
        /// LevelManager, so the instance is not kept here.
        /// </summary>
        public override void OnEnter(Customer customer)
        {
            customer.HideOrderFrame(true);
            customer.HideCheck();
            new CustomerBill(customer);
        }

        public override bool IsCheckedout()
        {
            return true;
        }
    }
}
