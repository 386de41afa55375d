/*
 * Drives a check mark's animator. ShowOpen and ShowOpened only record a state and raise a change
 * flag, which Update applies on a later frame. Start jumps straight to the checked animation if
 * SetChecked ran first and applies any state already recorded.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeItemCheck : MonoBehaviour
{
    public Animator m_Animator;
    public string m_CheckNodeAnimation;
    private bool m_IsChecked = false;
    private int m_State;
    private bool m_StateChange;

    void Start()
    {
        if (m_Animator == null)
            m_Animator = GetComponent<Animator>();
        if (m_IsChecked)
        {
            Utils.JumpToAnimation(m_Animator, m_CheckNodeAnimation, 1.0f);
        }
        if (m_State > 0)
        {
            m_Animator.SetInteger("state", m_State);
        }
    }

    public void SetVisible(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }

    public void SetChecked()
    {
        m_IsChecked = true;
    }

    public void ShowOpen()
    {
        m_State = 1;
        m_StateChange = true;
    }

    public void ShowOpened()
    {
        m_State = 2;
        m_StateChange = true;
    }

    void Update()
    {
        if (m_StateChange)
        {
            // Clearing the flag first means each recorded state is pushed to the animator once.
            m_StateChange = false;
            m_Animator.SetInteger("state",m_State);
        }
    }
}
