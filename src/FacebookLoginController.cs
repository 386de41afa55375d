/*
 * A message box that offers a reward for binding a social account. Choosing to connect closes the
 * box, and OnHideBack then switches to the login scene and enters the social bind login state. If
 * connect was not chosen, the stored callback runs instead.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;

public class FacebookLoginController : UIMsgBox
{
	public Text m_DesText;
	public Text m_CountText;

	bool m_IsConnect = false;

	protected override void OnOpened(object arg)
	{
		SingletonPersistent<AdsMan>.Instance.SetAdBackground();
		// The localized text is a format string whose first placeholder receives the bind reward
		// amount.
		m_DesText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(
			EnumTextKey.ui_facebook_login_text, null), Singleton<Globals>.Instance.V.fbbindReward);
		m_CountText.text = string.Format("+{0}", Singleton<Globals>.Instance.V.fbbindReward);
	}

	#region Event handle

	public void OnConnect()
	{
		SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

		// Close does not change scenes itself; this flag is read afterwards in OnHideBack to
		// choose between the login path and the callback.
		m_IsConnect = true;
		Close();
	}

	public override void OnHideBack()
	{
		base.OnHideBack();
		if (m_IsConnect)
		{
			SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Login,
				null,
				onPostProgress: LoginLoader.PreLoad,
				onPostFinished: () =>
				{
					Singleton<UIManager>.Instance.ShowIndicator();
					Singleton<LoginManager>.Instance.ChangeState(new SocialBindLoginState());
				},
				showLoading: true);
			// Sound effects and music are stopped when the login scene change is requested.
			SingletonPersistent<SoundManager>.Instance.StopAllEffects();
			SingletonPersistent<SoundManager>.Instance.StopMusic();
		}
		else if (m_CallBack != null)
		{
			m_CallBack();
		}
	}

	#endregion

	protected override UIType GetUITpye()
	{
		return UIType.MsgBox;
	}
}
