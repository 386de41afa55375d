/// <summary>
/// Runs a level capped by time. After the base init, it copies levelData.timeout into the
/// CustomerManagerTimeLimit built from the current timeline and into the result's TimeLimit. At the
/// end it removes all customer bills, and forced leaving passes false.
/// </summary>
public class GameBehaviourTimeLimit : GameBehaviour
{
    int m_levelTime;
    public override void OnGameInit(TableLevel levelData, int levelId)
    {
        base.OnGameInit(levelData, levelId);
        m_levelTime = levelData.timeout;
        m_CustomerManage = new CustomerManagerTimeLimit();
        m_CustomerManage.IniData(Singleton<MainDataManager>.Instance.CurrentTimeLine);
        (m_CustomerManage as CustomerManagerTimeLimit).LevelTime = m_levelTime;
        m_levelResult.TimeLimit = m_levelTime;
    }

    public override bool ForceAllCustomerLeave()
    {
        return m_CustomerManage.ForceAllCuntomerLeave(false);
    }

    public override void OnGameEnd()
    {
        LevelManager.Instance.RemoveAllCustomerBill();
    }
}
