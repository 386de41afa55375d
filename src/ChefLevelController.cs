/*
 * Displays the chef's level and experience progress. Level and experience come from stored
 * currency, and the next level's required experience comes from the chef level table. Show and
 * Hide switch an animator state and the back button together.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChefLevelController : MonoBehaviour
{
	public Slider m_Slider;
	public Text m_ExpText;
	public Text m_LevelText;
	public Button m_BackButton;

	Animator m_Animator;

	void Start()
	{
		m_Animator = GetComponent<Animator>();
	}

	public void Show()
	{
		if (m_Animator != null)
		{
			m_Animator.SetInteger("state", 1);
		}

		StorageCurrency storage = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
		m_LevelText.text = storage.lv.ToString();
		TableChefLevel level = TableManager.GetChefLevelByID(storage.lv + 1);
		if (level != null && level.exp != 0)
		{
			// For example, 30 experience toward a next-level threshold of 120 gives a slider value
			// of 0.25.
			m_Slider.value = storage.exp * 1.0f / level.exp;
			m_ExpText.text = string.Format("{0}/{1}", storage.exp, level.exp);
		}
		else
		{
			// This branch runs when no row exists for the next level or that row needs zero
			// experience. The bar is then shown full, and the text uses the current level's
			// threshold.
			level = TableManager.GetChefLevelByID(storage.lv);
			m_Slider.value = 1;
			if (level != null)
			{
				m_ExpText.text = string.Format("{0}/{1}", storage.exp, level.exp);
			}
		}


		m_BackButton.gameObject.SetActive(true);
	}

	public void Hide()
	{
		if (m_Animator != null)
		{
			m_Animator.SetInteger("state", 0);
		}

		m_BackButton.gameObject.SetActive(false);
	}
}
