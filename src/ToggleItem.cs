/*
 * Shows a selected or unselected look by setting the Animator bool named playing. A selection
 * requested before any Animator is known is stored and replayed from Start.
 */
using UnityEngine;

public class ToggleItem : MonoBehaviour 
{
    public Animator m_Animator;  
    public GameObject m_SelectedObject;
    public string m_OpenState = "achievement_star_open";

    bool m_Selected;
    bool m_HasAnimation;

	// Use this for initialization
	void Start () 
    {
        // Stored values are replayed only when the Animator is looked up here; if none is found,
        // they stay stored.
        if (m_Animator == null)
        {
            m_Animator = GetComponent<Animator>();
            SetSelected(m_Selected, m_HasAnimation);
        }
	}

    public void SetSelected(bool selected, bool hasAnimation)
    {
        if (m_Animator == null)
        {
            m_Selected = selected;
            m_HasAnimation = hasAnimation;
        }
        else
        {
            if (selected)
            {
                m_Animator.SetBool("playing", true);

                // When hasAnimation is false, Utils.JumpToAnimation is also called with
                // m_OpenState after playing is set.
                if (!hasAnimation)
                {
                    Utils.JumpToAnimation(m_Animator, m_OpenState, 1.0f);
                }
            }
            else
            {
                m_Animator.SetBool("playing", false);
            }
        }
    }
}
