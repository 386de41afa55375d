/*
 * Fires the "show" trigger on an animator to play the full-star bar effect, taking the animator
 * from this object when none is assigned.
 */
using UnityEngine;

public class LevelHeadSliderController : MonoBehaviour {
	public Animator m_Animator;

	void Start () {
		if (m_Animator == null) {
			m_Animator = GetComponent<Animator> ();
		}
	}

	// show a full star
	public void ShowFullStar()
	{
		if (m_Animator != null)
		{    
			m_Animator.SetTrigger("show");
		}
	}
}
