/// <summary>
/// Event naming a customer and whether it ordered or left; Data fills both and returns itself.
/// </summary>
public class CustomerEvent : Subject<CustomerEvent>
{
    public enum CustomerState
    {
        Order,
        Leave,
    }

    public Customer customer;
    public CustomerState state;

    public CustomerEvent Data(Customer customer, CustomerState state)
    {
        this.customer = customer;
        this.state = state;
        return this;
    }
}
