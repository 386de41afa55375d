/*
 * Sets the Animator integer parameter named state and can hold one callback, which
 * OnAnimationEnded runs once and then clears. Start caches the Animator and the parameter hash,
 * then applies the inspector value. Start, the one-argument ChangeState and DestroySelf are
 * virtual so subclasses can override them.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Animator))]
public class StateAnimatorController : MonoBehaviour
{
    public int m_State;

    protected Animator m_Animator;
    protected int stateId;

    protected Action<int> onAnimationEnded;

    protected virtual void Start()
    {
        m_Animator = GetComponent<Animator>();
        stateId = Animator.StringToHash("state");
        ChangeState(m_State);
    }

    public virtual void ChangeState(int state)
    {
        m_State = state;
        if (m_Animator != null)
        {
            m_Animator.SetInteger(stateId, m_State);
        }
    }

    public void ChangeState(int state, Action<int> onAnimationEnded)
    {
        // On an inactive object the state change is skipped and the callback runs immediately with
        // the requested state. A callback stored earlier is replaced without being called.
        if (gameObject.activeInHierarchy)
        {
            this.onAnimationEnded = onAnimationEnded;
            ChangeState(state);
        }
        else if (onAnimationEnded != null)
        {
            onAnimationEnded(state);
        }
    }

    public void OnAnimationEnded(int state)
    {
        Debug.Log("LevelTargetAnimation: ended.");
        if (onAnimationEnded != null)
        {
            Action<int> callback = onAnimationEnded;
            // Cleared before invoking, so the callback can store a new callback through
            // ChangeState without it being erased, and a repeated end report does nothing.
            onAnimationEnded = null;
            callback.Invoke(state);
        }
    }

    public virtual void DestroySelf()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
