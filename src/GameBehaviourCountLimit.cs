/// <summary>
/// Runs a level capped by customer count. After the base init, it builds a
/// CustomerManagerCountLimit from the current timeline and uses the timeline's total customer count
/// as both the manager's CustomerCount and the result's CountLimit. Forced leaving passes true.
/// </summary>
public class GameBehaviourCountLimit : GameBehaviour
{
    public override void OnGameInit(TableLevel levelData, int levelId)
    {
        base.OnGameInit(levelData, levelId);
        m_CustomerManage = new CustomerManagerCountLimit();
        m_CustomerManage.IniData(Singleton<MainDataManager>.Instance.CurrentTimeLine);
        (m_CustomerManage as CustomerManagerCountLimit).CustomerCount = m_CustomerManage.GetTotalCustomerCount();
        m_levelResult.CountLimit = m_CustomerManage.GetTotalCustomerCount();
    }
    public override void OnGameEnd()
    {
        LevelManager.Instance.RemoveAllCustomerBill();
    }

    public override bool ForceAllCustomerLeave()
    {
        return m_CustomerManage.ForceAllCuntomerLeave(true);
    }
}
