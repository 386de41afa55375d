/*
 * Each public Set method turns on exactly one of the three state objects and turns off the other
 * two, so a pip set through them shows a single state.
 */
using UnityEngine;

// One level pip of an upgrade item: locked, reached or still to reach.
public class UpgradeButtonPoint : MonoBehaviour
{
    public GameObject m_LockObject;
    public GameObject m_UpgradeObject;
    public GameObject m_NotUpgradeObject;

    public void SetLock()
    {
        SetState(true, false, false);
    }

    public void SetUpgrade()
    {
        SetState(false, true, false);
    }

    public void SetNotUpgrade()
    {
        SetState(false, false, true);
    }

    private void SetState(bool isLock, bool isUpgrade, bool isNotUpgrade)
    {
        m_LockObject.SetActive(isLock);
        m_UpgradeObject.SetActive(isUpgrade);
        m_NotUpgradeObject.SetActive(isNotUpgrade);
    }
}
