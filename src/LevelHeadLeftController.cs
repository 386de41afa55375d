/*
 * Runs the in-level top-left HUD. It shows a countdown with warning sounds for time-limited levels
 * or a remaining-customer count for count-limited ones, plus a score bar with three star
 * thresholds. Reset reads the level data passed on open and the shared LevelResult, places the
 * first two star markers and zeroes the bar. UpdateUI must be called repeatedly from outside to
 * refresh the time or count. PointChange updates TotalPoint and queues a tweened star refresh;
 * queued refreshes run one at a time, each one's completion dequeuing itself and starting the
 * next, while the bar fill tweens separately.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LevelHeadLeftController : UITopWindow
{
	/// <summary>
	/// One queued score change: the tween range and which of the three stars were lit before it.
	/// The lit flags are updated as stars light during the tween.
	/// </summary>
	private class StarData
	{
		public int from;
		public int to;
		public List<bool> m_LightBefor = new List<bool>();
	}

	/// <summary>
	/// Seconds left at or below which the red text and the warning sounds take over.
	/// </summary>
	public int m_TimeWarning = 10;

	// view
	public Transform        m_TimeNode;
	public Slider           m_TimeSlider;
	public Text             m_TimeText;
	public Text             m_RedTimeText;

	bool isWarningPlayed = false;
	bool isWarningEnded = false;

	// view
	public Transform        m_CustomerNode;
	public Text             m_CustomerText;
	public LevelTargetAnimator m_TargetAnimator;

	public Slider           m_ProgressSlider;
	public Image            m_ProgressImage;
	public GameObject[]     m_ProgressStarNode;
	public LevelHeadStarController[]     m_ProgressStar;
	public Text             m_ProgressText;
	public LevelHeadSliderController m_SliderAnimation;

	public GameObject       m_CoinNode;

	protected LevelResult   m_LevelResult;
	private TableLevel      m_LevelData;
	private GameMode        m_Mode;
	private float           m_TotalTime;
	private float		m_TimeDuration = 0.5f; 
	private float start1Percent;
	private float start2Percent;
	private bool m_AlreadyShowProgressAnim;

	/// <summary>
	/// Star thresholds in the order star 1, 2, 3; the indices match m_ProgressStar.
	/// </summary>
	private List< int > m_LevelPoint = new List< int >();
	private List<StarData> m_RefreshStarData = new List<StarData>();
	/// <summary>
	/// Sorting order handed to the star effects; Start replaces it with the parent canvas order.
	/// </summary>
	private int m_CanvsOrder = 2000;

	void Start()
	{
		// The parent must carry a Canvas, otherwise canvs is null and the next line throws.
		var canvs = this.gameObject.transform.parent.GetComponent<Canvas>();
		m_CanvsOrder = canvs.sortingOrder;
	}

	#region implemented abstract members of UIController
	protected override void OnOpened(object arg = null)
	{
		base.OnOpened(arg);
		Reset(arg);
	}
	#endregion

	public void Reset(object arg = null)
	{
		m_LevelData = (TableLevel)arg;
		m_LevelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
		ListExtension.Push(m_LevelPoint, m_LevelResult.Star1Point);
		ListExtension.Push(m_LevelPoint, m_LevelResult.Star2Point);
		ListExtension.Push(m_LevelPoint, m_LevelResult.Star3Point);

		m_Mode = (GameMode)m_LevelData.mode;
		m_TotalTime = m_LevelData.timeout;

		m_TimeNode.gameObject.SetActive(m_Mode == GameMode.TimeLimit);
		m_CustomerNode.gameObject.SetActive(m_Mode == GameMode.CountLimit);

		// target
		m_TargetAnimator.ShowTarget(m_LevelData.target);

		m_TimeSlider.value = 1;
		if (m_LevelData.mode == (int)GameMode.TimeLimit)
		{
			UpdateTimeText(m_TotalTime);
		}

		m_CustomerText.text = m_LevelData.mode == (int)GameMode.CountLimit
			? LevelManager.Instance.GetGameBehaviour().GetCustomerManager().GetTotalCustomerCount().ToString()
			: String.Empty;

		// progress
		float slideW = m_ProgressImage.rectTransform.rect.width;
		// Markers sit in proportion to Star3Point. With a 300-wide bar and thresholds 100/200/400,
		// star 1 goes at x 75 and star 2 at x 150. Star 3 is the bar's end, so no marker is moved
		// for it.
		float w2 = slideW * m_LevelResult.Star2Point / m_LevelResult.Star3Point;
		start2Percent = w2/slideW;
		float w1 = slideW * m_LevelResult.Star1Point / m_LevelResult.Star3Point;
		start1Percent = w1/slideW;

		// Converts the local x offsets on the bar image to world positions for the marker nodes.
		Vector3 star1Position = m_ProgressImage.transform.TransformPoint(new Vector3(w1, 0, 0));
		Vector3 star2Position = m_ProgressImage.transform.TransformPoint(new Vector3(w2, 0, 0));

		m_ProgressStarNode[0].transform.position = star1Position;
		m_ProgressStarNode[1].transform.position = star2Position;


		m_ProgressSlider.value = 0;
		m_ProgressText.text = "0";
	}

	public void UpdateUI()
	{
		// Returns early while the game is paused, so the time text and warning sounds freeze too.
		if (LevelManager.Instance.IsPauseGame())
		{
			return;
		}

		GameBehaviour behaviour = LevelManager.Instance.GetGameBehaviour();
		if (m_Mode == GameMode.TimeLimit)
		{
			CustomerManagerTimeLimit manager = behaviour.GetCustomerManager() as CustomerManagerTimeLimit;
			float leftTime = manager.GetRemainTime();
			// A negative remaining time shows zero but leaves the slider at its last value;
			// otherwise the slider is clamped to 0..1.
			if (leftTime >= 0)
			{
				UpdateTimeText(leftTime);
				float percent = Mathf.Max(0, Mathf.Min(1, leftTime / m_TotalTime));
				m_TimeSlider.value = percent;
			}
			else
			{
				UpdateTimeText(0);
			}

			// sound
			if (leftTime <= m_TimeWarning)
			{
				if (!isWarningPlayed)
				{
					isWarningPlayed = true;
					isWarningEnded = false;
					SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_TimeWarning, false, false, null, 0f, true);
					SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_TimeClock, true, false, null, 0f, true);
				}
				if (leftTime <= 0 && !isWarningEnded)
				{
					isWarningEnded = true;
					SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_TimeOver, false, false, null, 0f, true);
					SingletonPersistent<SoundManager>.Instance.StopMusic(false, EnumAudioKey.snd_TimeClock.ToString());
				}
			}
			else
			{
				isWarningPlayed = false;
			}
		}
		else
		{
			CustomerManagerCountLimit manager = behaviour.GetCustomerManager() as CustomerManagerCountLimit;
			int remainCount = manager.GetRemainCount();
			m_CustomerText.text = remainCount.ToString();
		}
	}

	void UpdateTimeText(float time)
	{
		// Time is rounded up to whole seconds. For example, 9.2 seconds left shows 10, in the red
		// text because 9.2 is not above 10.
		if (time > m_TimeWarning)
		{
			m_TimeText.gameObject.SetActive(true);
			m_RedTimeText.gameObject.SetActive(false);
			m_TimeText.text = Utils.GetTimeString("%mm:%ss", Mathf.CeilToInt(time));
		}
		else
		{
			m_TimeText.gameObject.SetActive (false);
			m_RedTimeText.gameObject.SetActive (true);
			m_RedTimeText.text = Utils.GetTimeString ("%mm:%ss", Mathf.CeilToInt (time));
		}
	}

	public void OnExpChanged(int exp)
	{
		m_LevelResult.Exp += exp;
	}

	public void PointChange(int amount)
	{
		// Snapshot of which stars were lit before the change, so the tween lights only newly
		// reached ones.
		List<bool> lightBefore = new List<bool>();
		for (int i = 0; i < 3; ++i)
		{
			bool result = m_LevelResult.IsStarLight(i + 1);
			lightBefore.Add(result);
		}
		int point = m_LevelResult.TotalPoint;
		m_LevelResult.TotalPoint += amount;
		// The score never drops below zero.
		m_LevelResult.TotalPoint = Mathf.Max(0, m_LevelResult.TotalPoint);

		// A gain made when the score was already at or above Star3Point replays the full-star
		// animation and the three stars. The flag keeps OnRefreshStarEnd from firing the full-star
		// animation again for this change.
		if (amount > 0 && point >= m_LevelResult.Star3Point)
		{
			m_AlreadyShowProgressAnim = true;
			m_SliderAnimation.ShowFullStar();
			StartCoroutine(Play3Star());
		}

		// On a loss, every star whose threshold is now above the score is hidden at once, outside
		// the tween.
		if (amount < 0 && point > m_LevelResult.TotalPoint)
		{
			for(int i = m_LevelPoint.Count - 1; i >= 0 ;i --)
			{
				if(m_LevelResult.TotalPoint < m_LevelPoint[i])
				{
					m_ProgressStar[i].HideStar();
				}
			}
		}
		RefreshStar(point, m_LevelResult.TotalPoint, lightBefore);
		RefreshProgress (point, m_LevelResult.TotalPoint);

	}

	private void RefreshStar(int from, int to, List< bool > lightBefore)
	{
		StarData starData = new StarData
		{
			from = from,
			to = to,
			m_LightBefor = lightBefore
		};
		m_RefreshStarData.Add(starData);
		// Only the entry that makes the queue length 1 starts a tween; later entries wait for
		// OnRefreshStarEnd.
		if (m_RefreshStarData.Count == 1)
		{
			StartRefreshStar();
		}
	}

	private void StartRefreshStar()
	{
		if (m_RefreshStarData.Count == 0)
		{
			return;
		}
		// The entry is peeked, not removed, so OnRefreshStarCallBack can read it while the tween
		// runs.
		StarData starData = m_RefreshStarData.QueuePeek();
		// iTween calls the update and completion handlers by method name, so renaming them breaks
		// the callbacks.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", starData.from,
			"to", starData.to,
			"time", m_TimeDuration,
			"onupdatetarget", this.gameObject,
			"onupdate", "OnRefreshStarCallBack",
			"oncomplete", "OnRefreshStarEnd"));
	}

	private void OnRefreshStarCallBack(int newValue)
	{
		if (m_RefreshStarData.Count == 0)
		{
			return;
		}
		StarData starData = m_RefreshStarData.QueuePeek();
		m_ProgressText.text = newValue.ToString();
		for (int i = 0; i < m_LevelPoint.Count; ++i)
		{
			// The break lights at most one star per tween update.
			if (newValue >= m_LevelPoint[i] && !starData.m_LightBefor[i])
			{
				m_ProgressStar[i].ShowGetStar(m_CanvsOrder);
				starData.m_LightBefor[i] = true;
				SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_ProgressStar, false, false, null, 0f, true);
				break;
			}
		}
	}

	private void OnRefreshStarEnd()
	{
		// A score strictly above Star3Point triggers the full-star animation unless PointChange
		// already did. The flag is cleared after every tween.
		if (m_LevelResult.TotalPoint > m_LevelResult.Star3Point && !m_AlreadyShowProgressAnim)
		{
			m_SliderAnimation.ShowFullStar();
		}
		m_AlreadyShowProgressAnim = false;
		if (m_RefreshStarData.Count > 0)
		{
			// Dequeues the finished entry, then StartRefreshStar starts the next one or returns
			// when the queue is empty.
			m_RefreshStarData.Dequeue();
		}
		StartRefreshStar();
	}

	private IEnumerator Play3Star()
	{
		int index = 0;
		while (index < 3)
		{
			yield return new WaitForSeconds(0.2f);
			// Lights the three stars 0.2 seconds apart, independent of the queued tweens.
			m_ProgressStar[index].ShowGetStar(m_CanvsOrder);
			index ++;
		}

	}

	#region 进度条
	private void RefreshProgress(int from, int to)
	{
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", from,
			"to", to,
			"time", m_TimeDuration,
			"onupdatetarget", this.gameObject,
			"onupdate", "OnRefreshProgressCallBack"));
	}

	private void OnRefreshProgressCallBack(int newValue)
	{
		// The fill is the fraction of Star3Point, capped at 1; 200 of 400 gives 0.5.
		m_ProgressSlider.value = Mathf.Min(1f, (float)newValue / m_LevelResult.Star3Point);
	}
	#endregion

	public Vector3 GetCoinPosition()
	{
		return m_CoinNode.transform.position;
	}

	public void PlayTargetAnimation(int state, Action<int> onAnimationEnded)
	{
		m_TargetAnimator.ChangeState(state, onAnimationEnded);
	}
}
