/*
 * Unlocked-level variant that adds an offset to the sorting order of its particle effects'
 * renderers and deactivates those effects on HideEffect.
 */
using UnityEngine;

public class LevelChooseItemUnlockController : LevelChooseItemSubController
{
	public GameObject[] m_Effects;

	public override void SetEffectSortOrder(int order)
	{
		for (int i = 0; i < m_Effects.Length; ++i)
		{
			m_Effects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder += order;
		}
	}

	public override void HideEffect()
	{
		for (int i = 0; i < m_Effects.Length; ++i)
		{
			m_Effects[i].gameObject.SetActive(false);
		}
	}
}
