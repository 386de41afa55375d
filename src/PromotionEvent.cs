/// <summary>
/// Event type with no fields or Data method; it carries nothing.
/// </summary>
public class PromotionEvent : Subject<PromotionEvent>
{
}
