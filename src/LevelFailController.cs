/*
 * Shows the failed-level panel. On opening, it titles the panel with the map and level number and
 * shows only the target node. It then shows either the level target or a coin-goal text, runs the
 * inherited Calculate on the level result, and refreshes three pre-level buffer controls.
 * Continuing checks the energy cost: if there is enough, it recomputes avatar info, resets level
 * props, lets each buffer check its use and restarts the level; otherwise it opens the
 * life-purchase window. Closing changes to the island scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelFailController : LevelResultController
{
	// view
	public Text            m_Title;
	public GameObject      m_TargetNode;
	public LevelTarget     m_Target;
	public GameObject      m_InviteNode;
	public GameObject      m_FriendsNode;
	public GameObject      m_LockNode;
	public LevelBeginFriendItemController m_FriendItemPrefab;
	public ScrollRect      m_ScrollView;

	[Header ("Buffer")]
	public LevelBeginBufferController m_SupperCooker;
	public LevelBeginBufferController m_MagicShoes;
	public LevelBeginBufferController m_Tip;

	protected override void OnOpened(object arg = null)
	{
		base.OnOpened(arg);
		// update data
		LevelResult result = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
		m_Title.text = string.Format("{0} {1}-{2}", Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.common_level, string.Empty), result.MapId, Utils.GetLevelDisplay(result.LevelId));
		// target
		m_TargetNode.SetActive(true);
		m_InviteNode.SetActive(false);
		m_FriendsNode.SetActive(false);
		m_LockNode.SetActive(false);
		string noCountText = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_start_notarget_coins, "{0}"), result.Star1Point);
		// The target widget gets -1 instead of the target value when the result has no target or
		// CheckGameTargetFalse returns false. In that case noCountText, the coin goal built from
		// Star1Point, is what the widget has to show.
		m_Target.ShowTarget(result.Target == null || !result.CheckGameTargetFalse() ? -1 : result.Target.value, noCountText, false, false);
		Calculate(result);
		m_SupperCooker.Refresh();
		m_MagicShoes.Refresh();
		m_Tip.Refresh();
	}

	public void OnContinue()
	{
		int energyCost = Singleton<Globals>.Instance.V.energyCost;
		// The restart path runs only when CheckEnergy accepts the cost. Avatar info, level props
		// and the three buffers are all handled before RestartGame is called.
		if (Singleton<EnergyManager>.Instance.CheckEnergy(energyCost))
		{
			Singleton<BackgroundDataManager>.Instance.UseAvataInfo().CalculateAvataInfo();
			Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().Reset();
			m_SupperCooker.CheckUse();
			m_MagicShoes.CheckUse();
			m_Tip.CheckUse();
			LevelManager.Instance.RestartGame();
			SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelStart, false, false, null, 0f, true);
			// Sends an AnimatorStateEvent with data 0 after the restart and the level-start sound.
			EventManager.Instance.Trigger<AnimatorStateEvent>().Data(0).Trigger();
		}
		else
		{
			Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/Buy_life", null, null, null);
		}
	}

	public void OnUpgrade()
	{
		SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false, false, null, 0f, true);
		Singleton<UIManager>.Instance.OpenPopWindow("cook_upgrade/Prefabs/upgrade", null, UpgradeController.OpenType.LevelFail, null);
	}

	protected override void OnBtnClose()
	{
		SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Island, null, null,
			IslandLoader.PreLoad, IslandLoader.OnPreLoadFinished, true);
	}

	#region friends

	/// <summary>
	/// Empties the scroll content, then builds five friend rows with indices 0 to 4. Only the last
	/// row created has its split line hidden.
	/// </summary>
	private void CreateFriends()
	{
		GameObjectVisitor.RemoveAllChildren(m_ScrollView.content.gameObject);
		LevelBeginFriendItemController line = null;
		for (int i = 0; i < 5; ++i) 
		{
			line = CreateLine();
			line.Create(i);
		}
		if (line != null)
		{
			line.HideSplit();
		}
	}

	private LevelBeginFriendItemController CreateLine()
	{
		LevelBeginFriendItemController controller = UnityEngine.Object.Instantiate (m_FriendItemPrefab) as LevelBeginFriendItemController;
		controller.gameObject.SetActive(true);
		// Passing false keeps the prefab's local layout under the scroll content instead of
		// preserving its world position.
		controller.transform.SetParent(m_ScrollView.content.transform, false);
		return controller;
	}

	#endregion
}
