/*
 * Forwards animation events to another object: OnAnimationCallback maps an index to a method name
 * in m_Callback and calls it on m_Target through SendMessage.
 */
using UnityEngine;

public class MessageBroadcaster : MonoBehaviour
{
    public GameObject m_Target;
    public string[] m_Callback;

	// Use this for initialization
	void Start () 
    {
	}

    public void OnAnimationCallback(int index)
    {
        // A missing target, an out-of-range index or an empty name is ignored without any log.
        if (m_Target != null && index >= 0 && m_Callback.Length > index && !string.IsNullOrEmpty(m_Callback[index]))
        {
            m_Target.SendMessage(m_Callback[index]);
        }
    }
}
