/*
 * Plays the show and hide triggers of one progress star. Showing also adds the given amount to the
 * sorting order of the effect's particle renderer.
 */
using UnityEngine;

public class LevelHeadStarController : MonoBehaviour
{
	public Animator     m_Animator;
	public GameObject 	m_Effect;

	void Start()
	{
		if (m_Animator == null)
		{
			m_Animator = GetComponent<Animator>();
		}
	}

	public void ShowGetStar(int order)
	{
		if (m_Animator != null)
		{    
			m_Animator.SetTrigger("show");
		}
		if (m_Effect != null)
		{
			m_Effect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder += order;
		}
	}

	public void HideStar()
	{
		if (m_Animator != null)
		{    
			m_Animator.SetTrigger("hide");
		}
	}
}
