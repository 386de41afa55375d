/*
 * A two-state switch whose value is m_OpenObject's active state; setting it shows one child object
 * and hides the other.
 */
using UnityEngine;

public class SettingSwitchFlag : MonoBehaviour 
{
    public GameObject m_OpenObject;
    public GameObject m_CloseObject;

    public bool IsOpen
    {
        get { return m_OpenObject.activeSelf; }
        set 
        { 
            m_OpenObject.SetActive(value);
            m_CloseObject.SetActive(!value);
        }
    }
}
