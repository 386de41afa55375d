/*
 * Clickable reward frame that shows one of three coin sizes plus optional tip and VIP markers. A
 * click invokes onFrameClicked. When Globals autoClaimTime is positive, the same handler fires
 * after that many seconds unless IsAutoClaim was cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayFrameController : CanvasItemPositionFitter
{
    public enum CoinType
    {
        Little = 0,
        Medium,
        Huge,
    }

    public Button m_FrameButton;

    public System.Action onFrameClicked;


    [Header("0Little,1Midium,2Huge")]
    public GameObject[] m_CoinObjects;

    public GameObject m_TipObject;
    public GameObject m_VipObject;
    public float m_Duration = 5.0f;
    [HideInInspector]
    public bool IsAutoClaim = true;

    // Use this for initialization
    void Start()
    {
        m_FrameButton.onClick.AddListener(OnFrameClicked);

        // The global setting replaces the inspector value, and 0 or less disables auto-claim.
        m_Duration = Singleton<Globals>.Instance.V.autoClaimTime;
        if(m_Duration > 0)
        {
            StartCoroutine(AutoClick());
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        onFrameClicked = null;
    }

    System.Collections.IEnumerator AutoClick()
    {
        yield return new WaitForSeconds(m_Duration);
        // Unity's null check on this skips the click if the component was destroyed during the
        // wait.
        if (this != null && gameObject != null && IsAutoClaim)
        {
            OnFrameClicked();
        }
    }

    public void Show(CoinType type, bool hasTip, bool isVip)
    {
        int _index = (int)type;
        // An out-of-range type falls back to Little; for example, Huge with only two coin objects
        // shows index 0.
        if(_index < 0 || _index >= m_CoinObjects.Length)
        {
            _index = (int)CoinType.Little;
        }

        for(int i = 0; i < m_CoinObjects.Length; i++)
        {
            m_CoinObjects[i].SetActive(i == _index);
        }

        if(m_TipObject != null)
            m_TipObject.SetActive(hasTip);
        if (m_VipObject != null)
            m_VipObject.SetActive(isVip);
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    void OnFrameClicked()
    {
        if(onFrameClicked != null)
        {
            onFrameClicked();
        }
    }
}
