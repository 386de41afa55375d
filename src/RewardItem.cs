/*
 * View wrapper: the Reward setter prints the number into m_RewardText, and IsActive reads or
 * toggles this object's own active flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItem : MonoBehaviour 
{
    public Text m_RewardText;

    public int Reward
    {
        set
        {
            m_RewardText.text = value.ToString();

        }
    }

    public bool IsActive
    {
        get { return gameObject.activeSelf; }
        set{ gameObject.SetActive(value); }

    }
}
