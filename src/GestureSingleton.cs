using UnityEngine;
using UnityEngine.EventSystems;

// Receives the FingerGestures messages sent to its object; subclasses override what they handle.
public class GestureSingleton : SingletonOnce<GestureSingleton>
{
    public virtual void OnTap(TapGesture gesture)
    {
    }

    public virtual void OnDrag(DragGesture gesture)
    {
    }

    public virtual void OnFingerDown(FingerDownEvent e)
    {
    }

    public virtual void OnFingerUp(FingerUpEvent e)
    {
    }

    public virtual void OnFingerMove(FingerMotionEvent e)
    {
    }

    protected bool IsTouchedOnGUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
