public partial class Customer
{
    /// 吃完后在座位上逗留(没有额外行为)
    public class CustomerCampingBarState : CustomerBarState
    {
    }
}
