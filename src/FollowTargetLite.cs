/*
 * Keeps an object at a fixed offset from a target Transform. Follow sets the target and offset and
 * moves the object at once, then LateUpdate adds up frame time and moves it again each time the
 * total reaches period.
 */
using UnityEngine;

/// 每隔period秒把自己移动到目标位置加偏移处(period为0时每帧跟随)
public class FollowTargetLite : MonoBehaviour
{
    public float period = 0f;

    protected Transform m_Target;
    protected Vector3 m_Offset = Vector3.zero;
    float m_Time = 0f;

    public void Follow(Transform target, Vector3 offset)
    {
        m_Target = target;
        m_Offset = offset;
        m_Time = 0f;
        UpdatePosition();
    }

    void LateUpdate()
    {
        if (m_Target == null)
        {
            return;
        }
        m_Time += Time.deltaTime;
        if (m_Time >= period)
        {
            // The timer goes back to zero instead of subtracting period, so leftover time is
            // dropped; with period 0.5 at 60 fps a move lands about every 30 frames.
            m_Time = 0f;
            UpdatePosition();
        }
    }

    void UpdatePosition()
    {
        if (m_Target != null)
        {
            transform.position = m_Target.position + m_Offset;
        }
    }
}
