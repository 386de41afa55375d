/*
 * Drives the completed-level variant of a level item. It shows as many star objects as the level
 * earned and turns on a full-score effect at three stars. Keyframe callbacks play a star sound for
 * each shown star. When the highest earned star finishes, completion is reported once through the
 * base class.
 */
using UnityEngine;

public class LevelChooseItemCompleteController : LevelChooseItemSubController
{
	public GameObject[] m_Effects;
	public GameObject[] m_Stars;
    public GameObject m_FullEffect;

    private int m_CurrentStars; //当前显示的星星数量

	public override void SetEffectSortOrder(int order)
	{
		for (int i = 0; i < m_Effects.Length; ++i)
		{
			if (m_Effects[i] != null)
				m_Effects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder += order;
		}
	}

	public override void SetStar(int stars)
	{
		for (int i = 0; i < m_Stars.Length; ++i)
		{
			m_Stars[i].SetActive(i < stars);
		}

        m_CurrentStars = stars;
        m_FullEffect.gameObject.SetActive(stars == 3);
	}

    //动画关键帧 第stars颗星星出现，播放收集星星的音效
    public void OnAnimationStar(int star)
    {
        if (!PlayStarEffect)
            return;

        // Star numbers are one-based, and a keyframe for a hidden or out-of-range star is ignored;
        // for example, star 3 is ignored when only two were earned.
        if (star < 1 || star > m_Stars.Length || !m_Stars[star - 1].activeSelf)
            return;

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelStars, false, false, null, 0, true);
    }

    //动画回调 第stars颗星星出现
    public void OnAnimationStarEnd(int star)
    {
        if (star < 1 || star > m_Stars.Length || !m_Stars[star - 1].activeSelf)
            return;

        // Only the highest earned star ends the sequence; with zero stars no keyframe matches.
        if (m_CurrentStars == star)
        {
            OnCompleteAnimationEnd();
        }
    }
}
