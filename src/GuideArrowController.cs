/*
 * Arrow window that shows itself if hidden and places itself over a given world point.
 */
using UnityEngine;

public class GuideArrowController : UIGuideWindow
{
    // Use this for initialization
    void Start()
    {

    }

    public void GuideTo(Vector3 pos, float radius)
    {
        if (!gameObject.activeSelf)
        {
            Show();
        }
        Canvas tmpCanvas = GetComponentInParent<Canvas>();
        if (tmpCanvas != null)
        {
            // Converts into the canvas's local space and lifts the arrow by radius so it sits
            // above the highlighted circle, e.g. radius 80 moves it up 80 local units.
            Vector2 tmpVec = tmpCanvas.transform.InverseTransformPoint(pos);
            tmpVec.y += radius;
            transform.localPosition = tmpVec;
        }
        else
        {
            transform.position = pos;
        }
    }
}
