/*
 * Drives the level goal popup, whose content is chosen by the GoalType passed on open. ShowGoal
 * lists the time or customer limit, the coin goal and the target; ShowComplete shows success (with
 * optional VIP rewards) or a failure layout. Each path stores a number in m_Goal (1 show, 2
 * success, 3 fail, 4 VIP success), which Start passes to the animator's "goal" parameter. When the
 * popup is hidden, m_IsShowGoal decides the next level state: the props effect state after the
 * goal screen, the end story on success, or settlement otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelGoalController : UIPopWindow
{
	public enum GoalType
	{
		ShowGoal = 0,
		ShowComplete = 1,
	}

	// view
	public GameObject     m_GoalAllNode;
	public GameObject     m_GoalAllTimeNode;
	public Text           m_GoalAllTimeTxt;
	public GameObject     m_GoalALlQuestNode;
	public Text           m_GoalAllQuestText;
	public GameObject     m_GoalAllCoinsNode;
	public Text           m_GoalAllCoinsText;
	public GameObject     m_GoalAllGoalNode;
	public LevelTarget    m_TargetAll;
	public Text 		  m_GoalAllGoalNodeText;
	public GameObject     m_GoalAllCompleteNode;

	public GameObject     m_GoalFailNode;
	public GameObject     m_GoalFailCoinsNode;
	public Text           m_GoalFailCoinsText;
	public GameObject     m_GoalFailCoinsX;
	public GameObject     m_GoalFailCoinsCheck;
	public GameObject     m_GoalFailGoalNode;
	public LevelTarget    m_TargetFail;

	public VipGoalReward[] m_VipRewards;

	private TableLevel m_LevelData;
	private LevelResult m_LevelResult;
	private int m_Goal;
	/// <summary>
	/// True after a ShowGoal open, false after ShowComplete; OnHideBack branches on it.
	/// </summary>
	private bool m_IsShowGoal = true;


	protected override void OnOpened(object arg = null)
	{
		base.OnOpened(arg);

		int mapId = LevelManager.Instance.m_Map.mapId;
		m_LevelData = LevelManager.Instance.GetGameBehaviour().GetLevelData();
		m_LevelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();

		// arg must be a boxed GoalType, so null or another type throws on this cast. A value other
		// than 0 or 1 sets nothing and leaves m_IsShowGoal at its previous value.
		GoalType type = (GoalType)arg;
		if (type == GoalType.ShowGoal)
		{
			m_IsShowGoal = true;
			// all goal
			SetGoalAllShow();
			// play audio
			SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_Target, false, false, null, 0f, true);
			// statistics
			Singleton<LogMan>.Instance.UserStepRecord(UserStepType.LevelGoal, true);
		}
		else if (type == GoalType.ShowComplete)
		{
			m_IsShowGoal = false;
			SetGoalEnd();
		}
	}

	private void SetGoalAllShow()
	{
		// target
		this.SetAllTarget();

		// animation
		PlayShow();
		// data
		switch ((GameMode)m_LevelData.mode)
		{
		case GameMode.TimeLimit:
			m_GoalAllTimeNode.SetActive(true);
			m_GoalALlQuestNode.SetActive(false);
			m_GoalAllTimeTxt.text = Utils.GetTimeString("%mm:%ss", m_LevelResult.TimeLimit);
			break;
		case GameMode.CountLimit:
			m_GoalAllTimeNode.SetActive(false);
			m_GoalALlQuestNode.SetActive(true);
			m_GoalAllQuestText.text = m_LevelResult.CountLimit.ToString();
			break;
		}
		m_GoalAllCoinsText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_start_notarget_coins, "{0}"), m_LevelResult.Star1Point);
	}

	public override void OnHideBack()
	{
		// Close runs first and the base handler second, and the state change comes last.
		Close();

		base.OnHideBack();

		if (m_IsShowGoal)
		{
			LevelManager.Instance.ChangeState(new LevelPropsEffectState(LevelManager.Instance));
		}
		else
		{
			//判断游戏失败或成功再决定播放对话还是结算界面
			if (m_LevelResult.IsSuccess)
			{
				LevelManager.Instance.ChangeState(new LevelStoryState(LevelManager.Instance, LevelStoryState.StoryType.END));
			}
			else
			{
				LevelManager.Instance.ChangeState(new LevelSettlementState(LevelManager.Instance));
			}
		}
	}

	/// <summary>
	/// Both modes test in the same order: target failure first, then TotalPoint against Star1Point.
	/// For example, 80 points against a Star1Point of 100 gives the coin-failure layout. The
	/// TimeLimit target failure does not touch the coin or goal nodes, while the CountLimit one
	/// turns the goal node on.
	/// </summary>
	private void SetGoalEnd()
	{
		switch ((GameMode)m_LevelData.mode)
		{
		case GameMode.TimeLimit:
			if(m_LevelResult.CheckGameTargetFalse())
			{
				// target failed
				m_GoalAllNode.SetActive(false);
				m_GoalFailNode.SetActive(true);
				PlayFail();
			}
			else if (m_LevelResult.TotalPoint >= m_LevelResult.Star1Point)
			{
				// success
				this.ShowSuccess();
			}
			else
			{
				// coins failed
				m_GoalAllNode.SetActive(false);
				m_GoalFailNode.SetActive(true);
				// Only the TimeLimit coin failure turns the coin node on explicitly.
				m_GoalFailCoinsNode.SetActive(true);
				m_GoalFailGoalNode.SetActive(false);
				PlayFail();
			}
			break;
		case GameMode.CountLimit:
			if (m_LevelResult.CheckGameTargetFalse())
			{
				// target failed
				m_GoalAllNode.SetActive(false);
				m_GoalFailNode.SetActive(true);
				m_GoalFailGoalNode.SetActive(true);
				PlayFail();
			}
			else if (m_LevelResult.TotalPoint >= m_LevelResult.Star1Point)
			{
				// success
				this.ShowSuccess();
			}
			else
			{
				// coins failed
				m_GoalAllNode.SetActive(false);
				m_GoalFailNode.SetActive(true);
				m_GoalFailGoalNode.SetActive(false);
				PlayFail();
			}
			break;
		}
	}

	private void ShowSuccess()
	{
		// The VIP path needs two things: the VIP customer must be active for this map and level,
		// and the result must report a VIP served. A null result also rules it out.
		bool isVip = Singleton<VipCustomerManager>.Instance.IsActive(LevelManager.m_MapId, LevelManager.m_LevelId);
		if (m_LevelResult == null || !m_LevelResult.IsVipServed)
		{
			isVip = false;
		}
		if (isVip && m_VipRewards != null)
		{
			List<Props> itemList = Utils.RandomRewardPack(RewardPackType.VipCustomer);
			// Reward slots past the random pack's item count are hidden; three slots with two
			// items show two and hide the third.
			for (int i = 0; i < m_VipRewards.Length; ++i)
			{
				if (i < itemList.Count)
				{
					m_VipRewards[i].Show(itemList[i], LevelManager.m_MapId);
				}
				else
				{
					m_VipRewards[i].Hide();
				}
			}
			// Marks the VIP customer as used only on the VIP reward path, after the rewards are
			// shown.
			Singleton<VipCustomerManager>.Instance.MarkUsed();
		}
		this.PlayDown(isVip);
		m_GoalAllNode.SetActive(true);
		m_GoalAllTimeNode.SetActive(false);
		m_GoalALlQuestNode.SetActive(false);
		m_GoalAllCoinsNode.SetActive(false);
		m_GoalAllGoalNode.SetActive(false);
		m_GoalAllCompleteNode.SetActive(true);
		m_GoalFailNode.SetActive(false);
		// statistics
		Singleton<LogMan>.Instance.UserStepRecord(UserStepType.GoalSuccess, true);
	}

	private void PlayShow()
	{
		// m_Goal is read only by Start; 0 means no animation is set.
		m_Goal = 1;
	}

	private void PlayDown(bool isVip)
	{
		if (isVip)
		{
			m_Goal = 4;
		}
		else
		{
			m_Goal = 2;
		}

	}

	private void PlayFail()
	{
		m_GoalFailCoinsText.gameObject.SetActive(true);
		// Exactly one of the cross or the check is shown, split at Star1Point.
		m_GoalFailCoinsX.SetActive(m_LevelResult.TotalPoint < m_LevelResult.Star1Point);
		m_GoalFailCoinsCheck.SetActive(m_LevelResult.TotalPoint >= m_LevelResult.Star1Point);
		m_GoalFailCoinsText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_start_notarget_coins, "{0}"), m_LevelResult.Star1Point);
		SetFailedTarget();
		m_Goal = 3;
		// statistics
		Singleton<LogMan>.Instance.UserStepRecord(UserStepType.GoalFail, true);
	}

	void Start()
	{
		// Does nothing if no path has set m_Goal. Otherwise it jumps to goal_default first, so the
		// goal integer picks the branch from a known state.
		if (m_Goal != 0 && m_Animator != null)
		{
			Utils.JumpToAnimation(m_Animator, "goal_default", 0f, -1);
			m_Animator.SetInteger("goal", m_Goal);
		}
	}

	public void SetAllTarget()
	{
		// The third argument is the inverse of CheckGameTargetFalse; both the success and failure
		// widgets use the same rule.
		m_TargetAll.ShowTarget(m_LevelData.target, null, !m_LevelResult.CheckGameTargetFalse(), true);
	}

	public void SetFailedTarget()
	{
		m_TargetFail.ShowTarget(m_LevelData.target, null, !m_LevelResult.CheckGameTargetFalse(), true);
	}
}
