/*
 * Draws one row of the gift list and reports taps back to the owning GiftBoxController. Refresh is
 * called again each time the row is recycled, so it rebinds the gift, the avatar, the level and
 * the reward display. PlayRecieve grants and animates the reward once the controller confirms a
 * tapped gift was claimed.
 */
using UnityEngine;
using UnityEngine.UI;
using Drarevex.PluginStructs;

public class GiftBoxItem : MonoBehaviour
{
    public Image m_HeaderImage = null;
    public GameObject m_CoinImage = null;
    public GameObject m_EnergyImage = null;

    public Text m_RewardText = null;
    public Text m_NameText = null;
    public Text m_LvText = null;
    public Text m_DescText = null;
    public Button m_Button = null;

    private GiftData m_Gift = null;
    private GiftBoxController m_Parent = null;

	/// <summary>
	/// Avatars come from the parent's shared cache when present. Otherwise they load asynchronously
	/// at the image's pixel size, rounded up.
	/// </summary>
	public void Refresh(GiftData gift, GiftBoxController parent)
	{
        m_Gift = gift;
        m_Parent = parent;

        FacebookProfileData toProfile = parent.GetProfileByFacebookId(gift.to);
        FacebookProfileData fromProfile = parent.GetProfileByFacebookId(gift.from);

		if (!string.IsNullOrEmpty(gift.from))
		{
            var rect = m_HeaderImage.gameObject.GetComponent<RectTransform>().rect;
            int imageWidth = Mathf.CeilToInt(rect.width);
            int imageHeight = Mathf.CeilToInt(rect.height);
			string userId = gift.from;
			string url = Singleton<SocialManager>.Instance.GetAvatarURL(userId, imageWidth, imageHeight);

			if (m_Parent.m_IconCache.ContainsKey(userId))
			{
				m_HeaderImage.sprite = m_Parent.m_IconCache[userId];
			}
			else
			{
				Singleton<WWWCache>.Instance.LoadAsync(url, userId, delegate (string tag, Sprite imageSprite)
				{
					// The row may have been destroyed or rebound to another sender while loading.
					// The tag check stops a stale avatar from landing on the wrong gift.
					if (this != null && gameObject != null && imageSprite != null && m_Gift != null && tag == m_Gift.from)
					{
						m_HeaderImage.sprite = imageSprite;
						if (!m_Parent.m_IconCache.ContainsKey(userId))
						{
							m_Parent.m_IconCache.Add(userId, imageSprite);
						}
					}
				}, true, 24f);
			}
		}


        m_NameText.text = gift.name;

        m_LvText.gameObject.SetActive(true);
        // The level label is blank until the profile has loaded or when the level is not positive.
        if (fromProfile != null && fromProfile.storage.currency._lv > 0)
        {
            m_LvText.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.common_level, "Lv") + ":" + fromProfile.storage.currency._lv.ToString();
        }
        else
        {
            m_LvText.text = string.Empty;
        }

        GiftType type = (GiftType)gift.type;
        
        // Every reward element is hidden first because a recycled row keeps the state of its
        // previous gift.
        m_CoinImage.SetActive(false);
        m_EnergyImage.SetActive(false);
        m_RewardText.gameObject.SetActive(false);
        if (type == GiftType.FriendHelp)
        {
            if(gift.status == 0)
            {
                m_EnergyImage.SetActive(true);
                m_DescText.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_mailbox_info);
                UIUtils.SetButtonText(m_Button, Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_mailbox_acceptsend));
                m_RewardText.gameObject.SetActive(true);
				m_RewardText.text = "1";
            }
            else if (gift.status == 2)
            {
                m_DescText.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_mailbox_needhelp);
                UIUtils.SetButtonText(m_Button, Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_mailbox_panel_help));
            } 
        }
        else if (type == GiftType.FriendHelpReward)
        {
            m_CoinImage.SetActive(true);
            m_DescText.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_mailbox_panel_gethelpgift);
            UIUtils.SetButtonText(m_Button, Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_mailbox_accept));
            m_RewardText.gameObject.SetActive(true);
			m_RewardText.text = gift.content.amount.ToString();
        }
        else
        {
            m_CoinImage.SetActive(true);
            m_DescText.text = string.Empty;
            UIUtils.SetButtonText(m_Button, Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_mailbox_accept));
        }
    }

    /// <summary>
    /// Type 0 grants exactly 1 energy, and type 1 grants the gift's coin amount. The controller's
    /// claim handler leaves these tapped gifts out of its own totals.
    /// </summary>
    public void PlayRecieve()
    {
        if (m_Gift.type == 0)
        {
            Singleton<EnergyManager>.Instance.AddEnergy(1, "social");
            UIUtils.ShowRewardEffect(PropsType.Energy, 1, m_EnergyImage.transform.position);
        }
        else if (m_Gift.type == 1)
        {
            Singleton<CoinManager>.Instance.AddCoin(m_Gift.content.amount, "social");
            UIUtils.ShowRewardEffect(PropsType.Coin, m_Gift.content.amount, m_CoinImage.transform.position);
        }
    }

    public void OnAcceptSend()
    {
        // Answering a friend's help request (status 2) counts toward the useFriendHelp task before
        // the claim is forwarded.
        if ((GiftType)m_Gift.type == GiftType.FriendHelp && m_Gift.status == 2)
        {
            EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.useFriendHelp, 1).Trigger();
        }
        m_Parent.OnAcceptSend(m_Gift);
    }
}
