/*
 * Mirrors m_State into the Animator integer parameter named state. New values come either from
 * direct ChangeState calls or from AnimatorStateEvent messages received through EventManager
 * between Start and OnDestroy.
 */
using UnityEngine;


[RequireComponent(typeof(Animator))]
public class IntegerAnimatorController : MonoBehaviour, IEventHandler<AnimatorStateEvent>
{
    public int m_State;

    Animator m_Animator;
    int stateId;

    void Start()
    {
        EventManager.Instance.Subscribe<AnimatorStateEvent>(this);

        m_Animator = GetComponent<Animator>();
        stateId = Animator.StringToHash("state");
        ChangeState(m_State);
    }
    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<AnimatorStateEvent>(this);
    }

    /// <summary>
    /// Before Start the Animator is not cached yet, so the value is only stored and Start applies
    /// it.
    /// </summary>
    public void ChangeState(int state)
    {
        m_State = state;
        if (m_Animator != null)
        {
            m_Animator.SetInteger(stateId, m_State);
        }
    }

    public void DestroySelf()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    #region IEventHandler implementation

    public void OnNotify(AnimatorStateEvent msg)
    {
        ChangeState(msg.state);
    }

    #endregion


}
