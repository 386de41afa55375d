/// <summary>
/// Event type carrying no data of its own beyond Subject&lt;T&gt;.
/// </summary>
public class AndroidEscapeEvent : Subject<AndroidEscapeEvent>
{
}
