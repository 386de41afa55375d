/*
 * Plays an upgrade effect. ShowEffect enables the effect object and sets the animator's "state" to
 * 1, and OnShowEffectEnd hides it, tells the parent UpgradeController, and sets "state" back to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeEffect : MonoBehaviour
{
    public Animator m_Animator;
    public UpgradeController m_Parent;
    public GameObject m_Effect;

    void Start()
    {
        m_Effect.SetActive(false);
    }

    public void ShowEffect()
    {
        m_Effect.SetActive(true);
        if (m_Animator != null)
        {
            m_Animator.SetInteger("state", 1);
        }
    }

    public void OnShowEffectEnd()
    {
        m_Effect.SetActive(false);
        if (m_Parent != null)
            m_Parent.ShowUpgradeEffectEnd();
        if (m_Animator != null)
        {
            m_Animator.SetInteger("state", 0);
        }
    }

    public void SetOrder(int order)
    {
        // Adds to the renderer's current sorting order instead of replacing it, so repeated calls
        // accumulate.
        m_Effect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder += order;
    }
}
