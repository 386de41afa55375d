public partial class Customer
{
    /// <summary>
    /// 取消订单离开: 收起订单框和勾选, 之后由AI站起并走出餐厅。
    /// </summary>
    public class CustomerLeaveBarState : CustomerBarState
    {
        public override void OnEnter(Customer customer)
        {
            customer.HideOrderFrame(true);
            customer.HideCheck();
            // Updates the emotion animation once the order UI is hidden.
            customer.OnEmotionChanged();
        }
    }
}
