/*
 * Skip button window; OnSkip sends a GuideSkipEvent, which LevelGuider handles by ending the
 * guide.
 */
using UnityEngine;

public class GuideSkip : UIGuideWindow
{
    // Use this for initialization
    void Start()
    {

    }

    public void OnSkip()
    {
        EventManager.Instance.Trigger<GuideSkipEvent>().Trigger();
    }
}
