/*
 * Runs the in-level top-right HUD: a pause button, an online/offline indicator, and handlers for
 * game-pause and Android back events. Start subscribes to three events and OnDestroy unsubscribes.
 * An app pause opens the pause frame only when the level is running, not already paused and not in
 * the new-player guide. A back press tries the same pause and asks whether to leave.
 */
using System;
using UnityEngine;

public class LevelHeadRightController : UITopWindow, IEventHandler<GamePauseEvent>, IEventHandler<AndroidEscapeEvent>, IEventHandler<OfflineStateChangeEvent>
{
	// view
	public GameObject m_WifiOnObject;
	public GameObject m_WifiOffObject;

	#region

	/// <summary>
	/// Set from outside; while true, back presses are ignored.
	/// </summary>
	private bool m_IsShowLeaveGame = false;

	#endregion

	protected bool m_EscapeShowing;

	void Start()
	{
		EventManager.Instance.Subscribe<GamePauseEvent>(this);
		EventManager.Instance.Subscribe<AndroidEscapeEvent>(this);
		EventManager.Instance.Subscribe<OfflineStateChangeEvent>(this);
		OnWifiChanged();
	}

	void OnDestroy()
	{
		EventManager.Instance.Unsubscribe<GamePauseEvent>(this);
		EventManager.Instance.Unsubscribe<AndroidEscapeEvent>(this);
		EventManager.Instance.Unsubscribe<OfflineStateChangeEvent>(this);
	}

	#region implemented abstract members of UIController
	protected override void OnOpened(object arg = null)
	{
		base.OnOpened(arg);
	}
	#endregion

	// event
	public void OnPause()
	{
		SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false, false, null, 0f, true);
		Singleton<UIManager>.Instance.OpenLevelWindow("Level/Prefabs/PausedFrame_stop", null, this);
	}

	#region on_notify_game_state
	public void OnNotify(GamePauseEvent msg)
	{
		HandleGamePauseEvent(msg.isPaused);
	}

	private void HandleGamePauseEvent(bool isPaused)
	{
		if (isPaused
			&& LevelManager.Instance != null
			&& !LevelManager.Instance.IsPauseGame()
			&& LevelManager.Instance.IsGameRunning()
			&& !LevelManager.Instance.IsNewGuide())
		{
			OnPause();
		}
	}

	public void SetShowLeaveGame(bool isShow)
	{
		m_IsShowLeaveGame = isShow;
	}

	public void OnNotify(AndroidEscapeEvent msg)
	{
		if(!m_EscapeShowing && !m_IsShowLeaveGame)
		{
			// m_EscapeShowing blocks further back presses until the message box callback clears
			// it.
			m_EscapeShowing = true;
			this.HandleGamePauseEvent(true);
			Singleton<UIManager>.Instance.ShowMsgBoxByKey(
				EnumTextKey.ui_paused_leave, EnumTextKey.common_ok, EnumTextKey.common_cancel,
				delegate(object arg)
				{
					m_EscapeShowing = false;
					int value = 0;
					// Only a callback argument that parses to 0 aborts the game; null or any other
					// value leaves the level running.
					if (arg != null && int.TryParse(arg.ToString(), out value) && value == 0)
					{
						LevelManager.Instance.AbortGame();
					}
				}, true, true);
		}
	}

	public void OnNotify(OfflineStateChangeEvent message)
	{
		OnWifiChanged();
	}

	void OnWifiChanged()
	{
		bool isOffline = Singleton<LoginManager>.Instance.IsOffline(false);
		m_WifiOnObject.SetActive(!isOffline);
		m_WifiOffObject.SetActive(isOffline);
	}
	#endregion
}
