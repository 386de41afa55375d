/*
 * Plays a "show" trigger on an Animator. If none is assigned, it falls back to the Animator on the
 * same object in Awake.
 */
using UnityEngine;

public class TopIconController : MonoBehaviour
{
    public Animator m_Animator;

    void Awake()
    {
        if (m_Animator == null)
        {
            m_Animator = GetComponent<Animator>();
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void Show()
    {
        if (m_Animator != null)
        {
            m_Animator.SetTrigger("show");
        }
    }
}
