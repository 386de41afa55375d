/// <summary>
/// Event data for the Subject pattern, holding a Content and a food id.
/// </summary>
public class FoodBurnEvent : Subject<FoodBurnEvent>
{
    public Content content;
    public int foodId;
}
