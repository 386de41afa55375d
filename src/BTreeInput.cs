/// <summary>
/// Empty input object handed to every node and delegate.
/// </summary>
public class BTreeInput
{

    public BTreeInput()
    {
    }
}
