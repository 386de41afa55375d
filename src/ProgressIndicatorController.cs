/*
 * Busy spinner that rotates m_Indicator clockwise at 200 degrees per second. After 120 seconds it
 * asks UIManager to hide the indicator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProgressIndicatorController : UITopWindow
{
    public RectTransform m_Indicator;
    int m_ShowCount;
    float rotateSpeed = 200;
    float deleteTime = 120;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(AutoClose());
    }

    // Update is called once per frame
    void Update()
    {
        if (m_Indicator != null)
        {
            // Scaling by deltaTime keeps the spin rate the same at any frame rate.
            m_Indicator.Rotate(0, 0, -rotateSpeed * Time.deltaTime);
        }
    }

    IEnumerator AutoClose()
    {
        yield return new WaitForSeconds(deleteTime);

        Singleton<UIManager>.Instance.HideIndicator();
    }
}
