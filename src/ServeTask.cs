/*
 * A waiter task that serves one customer: the customer's dine area is cached at construction,
 * Start tells the customer it was served by the executor, and the area's ses tiles are its service
 * tiles.
 */
using System.Collections.Generic;

public class ServeTask : BasicTask
{
    public Customer customer;
    protected DineArea area;

    public ServeTask(Waiter executor, Customer customer) : base(executor)
    {
        this.customer = customer;
        area = customer.dineArea;
        CheckIncValidAction();
    }

    public override TaskResult Start()
    {
        base.Start();
        if (customer != null)
        {
            customer.OnServed(executor);
        }
        return TaskResult.SUCCESS;
    }

    public override List<Tile2> GetServiceTiles()
    {
        return area.data.ses;
    }
}
