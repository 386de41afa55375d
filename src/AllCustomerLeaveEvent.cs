/// <summary>
/// Event type with no fields beyond its Subject&lt;T&gt; base.
/// </summary>
public class AllCustomerLeaveEvent : Subject<AllCustomerLeaveEvent>
{
}
