public partial class Customer
{
    /// 等待中无事可做(没有额外行为)
    public class CustomerBoredBarState : CustomerBarState
    {
    }
}
