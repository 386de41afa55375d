/// <summary>
/// Event raised by UpgradeController.OnBuy after an upgrade level is bought.
/// </summary>
public class UpgradeEvent : Subject<UpgradeEvent>
{
}
