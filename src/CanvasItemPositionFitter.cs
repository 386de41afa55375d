/*
 * Keeps this object at a followed transform's position plus an offset, with Z reset, and
 * recomputes on each screen-resize event. Follow stores the target, subscribes, and snaps once at
 * the start. OnDestroy drops the target and unsubscribes.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

public class CanvasItemPositionFitter : MonoBehaviour, IEventHandler<ScreenResizeEvent>
{
    protected Transform m_Target;
    protected Vector3 m_Offset = Vector3.zero;

    protected virtual void OnDestroy()
    {
        m_Target = null;
        EventManager.Instance.Unsubscribe<ScreenResizeEvent>(this);
    }

    public void Follow(Transform target, Vector3 offset)
    {
        m_Target = target;
        m_Offset = offset;

        // Unsubscribing before subscribing lets Follow be called again for a new target.
        EventManager.Instance.Unsubscribe<ScreenResizeEvent>(this);
        EventManager.Instance.Subscribe<ScreenResizeEvent>(this);

        OnNotify(null);
    }

    public void OnNotify(ScreenResizeEvent msg)
    {
        if (m_Target == null)
        {
            return;
        }

        var pos = (m_Target.position + m_Offset);
        transform.position = pos;
        transform.ResetPositionZ();
    }
}
