/*
 * Runs the island top bar: it shows energy, coins, diamonds and chef level from the stored
 * currency, animates counter changes, and switches the wifi, gift, mail, avatar, promotion and
 * reward-video indicators. Start fills the display and subscribes to nine event types, and
 * OnDestroy unsubscribes from the same nine; each OnNotify handler refreshes one part. Update
 * redraws the energy timer every frame. When the window finishes showing, OnShowEnd builds a chain
 * of popup steps. Each Check method either wraps the next step in a popup whose close callback
 * runs it, or passes the step through unchanged, so the popups appear one after another.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using System.Linq;

/// <summary>
/// Top window for the island scene; it implements one OnNotify per event interface listed here and
/// registers for each of them with EventManager in Start.
/// </summary>
public class IslandTopController : UITopWindow,
IEventHandler<CurrencyChangedEvent>,
IEventHandler<CheckRewardEvent>,
IEventHandler<ReadComplainEvent>,
IEventHandler<CheckRewardAdsEvent>,
IEventHandler<PlayRewardAdsEndEvent>,
IEventHandler<OfflineStateChangeEvent>,
IEventHandler<GiftBoxChangeEvent>,
IEventHandler<AvataCloseEvent>,
IEventHandler<PromotionEvent>
{
	public Text m_LevelText;
	public ChefLevelController m_ChefLevel;

    // energy
	public Text m_EnergyText;
	/// <summary>
	/// Shows one of three texts: the countdown to the next energy, the time left on unlimited
	/// energy, or the localized energy-full text.
	/// </summary>
	public Text m_EnergyTimeText;
	/// <summary>
	/// Shown in place of the energy count while unlimited energy is active.
	/// </summary>
	public GameObject m_EnergyUnlimited;
	
    /// <summary>
    /// The coin, diamond and energy texts are parsed back to integers in OnNotify to find where an
    /// animation starts, so they should hold plain digits.
    /// </summary>
    public Text m_CoinText;
	public Text m_DiamondText;

	public Button m_RewardVideoButton;

	/// <summary>
	/// Unread-message marker, driven by the BackgroundDataManager unread flag.
	/// </summary>
	public GameObject m_ContactUsReadPoint;
    
    // Zoom
	[Header("Full Screen")]
    public GameObject m_FullscreenObject;
	public GameObject m_ShrinkObject;
	public GameObject m_ExpandObject;
    
	[Header("AddFriend")]
	public GameObject m_FriendAdd;

    // giftBox
	public GameObject m_GiftBoxRadPoint;

	#region Currency Icons
	[Header("Icon")]
    public TopIconController m_EnergyController;
	public TopIconController m_DiamondController;
	public TopIconController m_CoinController;
	#endregion
	
	#region Task
	[Header("Task")]
    public IslandTask m_IslandTask;
	#endregion
	
	#region Avatar
	[Header("Avatar")]
    public Button m_AvatarButton;
	/// <summary>
	/// Its active state also serves as the lock flag that OnAvatar reads, and RefreshAvataIcon sets
	/// it.
	/// </summary>
	public GameObject m_AvatarLocked;
	public GameObject m_AvatarmRedPoint;
	#endregion

	#region WiFi
	[Header("Wifi")]
    public GameObject m_WifiOnObject;
	public GameObject m_WifiOffObject;
	#endregion

	#region Promotion
	[Header("Promotion")]
    public GameObject m_PromotionGameObject;
	#endregion
	/// <summary>
	/// Puts every indicator in a known state first, then subscribes, then applies the checks that
	/// may switch some indicators back on.
	/// </summary>
	void Start()
	{
		m_FullscreenObject.SetActive(false);
		
		// Writes the counters directly, with no animation, so the first currency event animates
		// from these values.
		RefreshText();
		RefreshRewardVideoButton();
		
		m_GiftBoxRadPoint.SetActive(false);
		
		m_AvatarLocked.SetActive(false);
		m_AvatarmRedPoint.SetActive(false);

        if(m_PromotionGameObject != null)
        {
			m_PromotionGameObject.SetActive(false);
        }
        
        // Subscribed before GetGiftTo sends its request, so the GiftBoxChangeEvent that the
        // response triggers is received here.
        EventManager.Instance.Subscribe<CurrencyChangedEvent>(this);
		EventManager.Instance.Subscribe<CheckRewardEvent>(this);
        EventManager.Instance.Subscribe<CheckRewardAdsEvent>(this);
        EventManager.Instance.Subscribe<PlayRewardAdsEndEvent>(this);
		EventManager.Instance.Subscribe<OfflineStateChangeEvent>(this);
		EventManager.Instance.Subscribe<GiftBoxChangeEvent>(this);
		EventManager.Instance.Subscribe<ReadComplainEvent>(this);
		EventManager.Instance.Subscribe<AvataCloseEvent>(this);
		EventManager.Instance.Subscribe<PromotionEvent>(this);

        OnWifiChanged();
        
		RefreshAvataIcon();
        RefreshFriendIcon();

		// Sends an asynchronous request; the gift marker stays hidden until a successful response
		// arrives.
		GetGiftTo();
	}
	
    /// <summary>
    /// Picks one of three cases each frame. The energy is not full and not unlimited: it shows the
    /// recovery countdown and the count. The energy is unlimited: it shows the time left and hides
    /// the count. The energy is full: it shows the full text. The three conditions together cover
    /// every state.
    /// </summary>
    void Update()
    {
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        if(!storage.IsEnergyFull() && !Singleton<EnergyManager>.Instance.IsEnergyUnlimit())
        {
            // The recovery time is cut to whole seconds before it is formatted as minutes and
            // seconds.
            var sec = (int)Singleton<EnergyManager>.Instance.GetRecoverEnergyTime();
            var time = Utils.GetTimeString("%mm:%ss", sec);
            m_EnergyTimeText.text = time;
            m_EnergyText.text = storage.energies.ToString();
            m_EnergyText.gameObject.SetActive(true);
            m_EnergyUnlimited.gameObject.SetActive(false);
        }
        else if(Singleton<EnergyManager>.Instance.IsEnergyUnlimit())
        {
            var sec = (int)Singleton<EnergyManager>.Instance.GetEnergyUnlimitLeft();
            var time = Utils.GetTimeString("%mm:%ss", sec);
            m_EnergyTimeText.text = time;
            m_EnergyText.gameObject.SetActive(false);
            m_EnergyUnlimited.gameObject.SetActive(true);
        }
        else if(storage.IsEnergyFull())
        {
            // This case is reached only when unlimited energy is off, so the SetActive call below
            // hides the unlimited marker.
            m_EnergyTimeText.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_energy_full);
            m_EnergyText.gameObject.SetActive(true);
            m_EnergyUnlimited.SetActive(Singleton<EnergyManager>.Instance.IsEnergyUnlimit());
        }
        
    }
    /// <summary>
    /// Removes the same nine subscriptions that Start added.
    /// </summary>
    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<CurrencyChangedEvent>(this);
        EventManager.Instance.Unsubscribe<CheckRewardEvent>(this);
        EventManager.Instance.Unsubscribe<CheckRewardAdsEvent>(this);
        EventManager.Instance.Unsubscribe<PlayRewardAdsEndEvent>(this);
		EventManager.Instance.Unsubscribe<OfflineStateChangeEvent>(this);
		EventManager.Instance.Unsubscribe<GiftBoxChangeEvent>(this);
		EventManager.Instance.Unsubscribe<ReadComplainEvent>(this);
		EventManager.Instance.Unsubscribe<AvataCloseEvent>(this);
		EventManager.Instance.Unsubscribe<PromotionEvent>(this);
	}

	/// <summary>
	/// Writes all counters at once; it is used at start-up and for currency types that have no case
	/// of their own in OnNotify. The timer text is set here only when the energy is full; otherwise
	/// Update fills it.
	/// </summary>
	private void RefreshText()
	{
		var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
		m_EnergyText.text = storage.energies.ToString();
		m_CoinText.text = storage.coins.ToString();
		m_DiamondText.text = storage.diamonds.ToString();
		m_LevelText.text = storage.lv.ToString();
        
		if (storage.IsEnergyFull()) {
			m_EnergyTimeText.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_energy_full);
		}
		
		m_EnergyUnlimited.SetActive(Singleton<EnergyManager>.Instance.IsEnergyUnlimit());
	}

	/// <summary>
	/// Compares the value on screen with the stored value and animates only when they differ. For
	/// example, if the coin text shows 120 and the stored coins are 150, the coin icon is shown and
	/// the text counts from 120 to 150. Text that cannot be parsed counts as 0.
	/// </summary>
	public void OnNotify(CurrencyChangedEvent msg)
    {
		var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
		
        switch(msg.type)
        {
            // The All case updates coins and diamonds but not energy; Update keeps the energy text
            // current anyway.
            case CurrencyChangedEvent.CurrencyType.All:
				if(m_CoinController != null)
				{
					var currentCoin = 0;
					Int32.TryParse(m_CoinText.text, out currentCoin);
					if(currentCoin != storage.coins)
					{
						m_CoinController.Show();
						ShowTextAnimation(currentCoin, storage.coins, "CoinUpdateCallBack");
					}
				}
				
				if(m_DiamondController != null)
				{
					var currentDiamond = 0;
					Int32.TryParse(m_DiamondText.text, out currentDiamond);
					if(
						currentDiamond != storage.diamonds
					)
					{
						m_DiamondController.Show();
						ShowTextAnimation(currentDiamond, storage.diamonds, "DiamondUpdateCallBack");
					}
				}
				
				break;
            case CurrencyChangedEvent.CurrencyType.Diamond:
				if(m_DiamondController != null)
				{
					var currentDiamond = 0;
					Int32.TryParse(m_DiamondText.text, out currentDiamond);
					if(
						currentDiamond != storage.diamonds
					)
					{
						m_DiamondController.Show();
						ShowTextAnimation(currentDiamond, storage.diamonds, "DiamondUpdateCallBack");
					}
				}
				break;
            case CurrencyChangedEvent.CurrencyType.Coin:
				if(m_CoinController != null)
				{
					var currentCoin = 0;
					Int32.TryParse(m_CoinText.text, out currentCoin);
					if(currentCoin != storage.coins)
					{
						m_CoinController.Show();
						ShowTextAnimation(currentCoin, storage.coins, "CoinUpdateCallBack");
					}
				}
				break;
            case CurrencyChangedEvent.CurrencyType.Energy:
				if(m_EnergyController != null)
				{
					var currentEnergy = 0;
					Int32.TryParse(m_EnergyText.text, out currentEnergy);
					if(currentEnergy != storage.energies)
					{
						m_EnergyController.Show();
						ShowTextAnimation(currentEnergy, storage.energies, "EnergyUpdateCallBack");
					}
				}
				break;
            default:
				RefreshText();
				break;
        }
    }

	/// <summary>
	/// The iTween value tween runs for 0.3 seconds from one number to the other. On each step it
	/// calls the method named by callBackName on this game object, passing the current value. The
	/// name must match one of the callbacks below exactly.
	/// </summary>
	private void ShowTextAnimation(int from, int to, string callBackName)
	{
        iTween.ValueTo(gameObject, iTween.Hash(
			"from", from,
			"to", to,
			"time", 0.3f,
			"onupdatetarget", gameObject,
			"onupdate", callBackName
		));
	}

	/// <summary>
	/// These callbacks are reached only by name through ShowTextAnimation, so renaming one cuts the
	/// link without a compile error.
	/// </summary>
	private void CoinUpdateCallBack(int value)
	{
		m_CoinText.text = value.ToString();
	}
	private void DiamondUpdateCallBack(int value)
	{
		m_DiamondText.text = value.ToString();
	}
	private void EnergyUpdateCallBack(int value)
	{
		m_EnergyText.text = value.ToString();
	}
	
	/// <summary>
	/// CheckReward without a next step returns null when no rewards are queued; otherwise it
	/// returns an action that opens the reward letter.
	/// </summary>
	public void OnNotify(CheckRewardEvent message)
	{
		var action = CheckReward();
		if (action != null)
		{
			action();
		}
	}

	public void OnNotify(ReadComplainEvent message)
	{
		m_ContactUsReadPoint.SetActive(Singleton<BackgroundDataManager>.Instance.m_HasUnreadMessage);
	}

	public void OnNotify(OfflineStateChangeEvent message)
	{
		OnWifiChanged();
	}

	/// <summary>
	/// The event carries whether any gift is waiting; GetGiftTo raises it after a successful
	/// response.
	/// </summary>
	public void OnNotify(GiftBoxChangeEvent message)
	{
		m_GiftBoxRadPoint.SetActive(message.haveGift);
	}
    
	public void OnNotify(AvataCloseEvent message)
	{
        RefreshAvataIcon();
	}

	/// <summary>
	/// CheckPromotion sets the promotion button as a side effect; it returns an action only when
	/// the promotion may open on its own.
	/// </summary>
	public void OnNotify(PromotionEvent message)
	{
		var action = CheckPromotion();
		if (action != null)
		{
			action();
		}
	}

    /// <summary>
    /// The false argument is passed as is to LoginManager.IsOffline; exactly one of the two wifi
    /// objects ends up active.
    /// </summary>
    private void OnWifiChanged()
    {
        bool isOffline = Singleton<LoginManager>.Instance.IsOffline(false);
        m_WifiOnObject.SetActive(!isOffline);
        m_WifiOffObject.SetActive(isOffline);
    }

    /// <summary>
    /// The ad plays only if one is available for the island place, but the click is logged in every
    /// case.
    /// </summary>
    public void OnRewardVideo()
	{
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        Debug.Log("IslandTopController OnRewardVideo enter");
		if (SingletonPersistent<AdsMan>.Instance.CanShowRewardAds(GameRewardVideoAdsPlace.Island))
		{
            Debug.Log("IslandTopController OnRewardVideo enter show");
            SingletonPersistent<AdsMan>.Instance.ShowRewardAds(GameRewardVideoAdsPlace.Island);
		}
		
		Singleton <LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_LOBBY_REWARD_VIDE, string.Empty, string.Empty, string.Empty);
	}
		
    /// <summary>
    /// Only reward-ad endings for the island place with a positive bonus id grant the video-ads
    /// reward here; endings from other places are ignored.
    /// </summary>
    public void OnNotify(PlayRewardAdsEndEvent message)
    {
        if(message.place == GameRewardVideoAdsPlace.Island
        && message.bonusId > 0)
        {
            Utils.ShowReward(RewardPackType.VideoAds, "ads", null);
        }
    }

    public void OnNotify(CheckRewardAdsEvent message)
    {
        Debug.Log("IslandTopController OnAdsAvailableChanged place");
        RefreshRewardVideoButton();
    }
    
    /// <summary>
    /// The button is visible only while an island reward ad can be shown; it is refreshed at start
    /// and on every CheckRewardAdsEvent.
    /// </summary>
    private void RefreshRewardVideoButton()
    {
        bool playable = SingletonPersistent<AdsMan>.Instance.CanShowRewardAds(GameRewardVideoAdsPlace.Island);
        Debug.LogFormat("IslandTopController RefreshRewardVideoButton playable:{0}", playable.ToString());
		m_RewardVideoButton.gameObject.SetActive(playable);
    }
    
    /// <summary>
    /// Compares the name of the top popup with the prefab path so a second Buy_life window is not
    /// stacked on an open one.
    /// </summary>
    public void OnBuyEnergy()
	{
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        if(Singleton<UIManager>.Instance.GetTopPopWindow() == null 
        || (Singleton<UIManager>.Instance.GetTopPopWindow() != null
            && Singleton<UIManager>.Instance.GetTopPopWindow().name != "store/Prefabs/Buy_life"))
        {
		    Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/Buy_life");
        }
	}
    
    /// <summary>
    /// Same duplicate check as OnBuyEnergy; the store opens on its diamond product type.
    /// </summary>
    public void OnBuyDiamond()
	{
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        if(Singleton<UIManager>.Instance.GetTopPopWindow() == null 
        || (Singleton<UIManager>.Instance.GetTopPopWindow() != null
            && Singleton<UIManager>.Instance.GetTopPopWindow().name != "store/Prefabs/store"))
            {
		        Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/store", args: StoreProductType.Diamond);
            }
	}
	
    public void OnFullscreen()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
    }
    
	/// <summary>
	/// The inbox opens only when IsOffline(true) reports online.
	/// </summary>
	public void OnMailBoxOpen()
	{
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        if (!Singleton<LoginManager>.Instance.IsOffline(true))
        {
            Singleton<UIManager>.Instance.OpenPopWindow("Facebook/Prefabs/inbox");
        }
	}
	
	public void OnFriend()
	{
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
		
        if (Singleton<SocialManager>.Instance.CheckBind(true))
        {
            Singleton<UIManager>.Instance.OpenPopWindow("Facebook/Prefabs/invite_friends");
        }
	}
	
	/// <summary>
	/// The lock marker's state decides the path: while locked, it shows a hint with the unlock
	/// level near the marker; otherwise it opens the dress-up popup.
	/// </summary>
	public void OnAvatar()
	{
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
		
		if (m_AvatarLocked.activeSelf) {
			MapLevel avatarUnlock = Singleton<Globals>.Instance.V.avatarUnlock;
			string msg = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.key_props_unlock_hint), avatarUnlock.ToString());
			HintText.Create(msg, m_AvatarLocked.transform.position);
		}
        else
		{
            Singleton<UIManager>.Instance.OpenPopWindow("dress_up/Prefabs/dress_up");
		}
	}
	
	public void OnSetting()
	{
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
		Singleton<UIManager>.Instance.OpenPopWindow("setting/Prefabs/setting");
	}
	

	
	public void OnChefLevel()
	{
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
		m_ChefLevel.Show();
	}
    
	/// <summary>
	/// Does nothing without a current promotion. A manual click opens with no next step and false,
	/// whereas the automatic path in CheckPromotion passes true.
	/// </summary>
	public void OnPromotion()
	{
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

		var promotion = Singleton<PromotionManager>.Instance.GetCurrentPromotion();
		if(promotion != null)
		{
			Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CLICK_PROMOTION, promotion.appName, "click", "promotion");
			Singleton<PromotionManager>.Instance.OpenPromotion(null, false);
		}
	}
    
	private void RefreshFriendIcon()
	{
		m_FriendAdd.SetActive(Singleton<SocialManager>.Instance.CheckBind(false));
	}
	
	/// <summary>
	/// Shows the lock when the unlock map has no stored progress, or when its newest level id is
	/// below the unlock level id. For example, with newest level 7 and unlock level 10 the marker
	/// turns on. This method only ever switches the lock on; Start hides it. With no unlock level
	/// configured, it leaves the marker as it is.
	/// </summary>
	private void RefreshAvataIcon()
	{
		MapLevel avatarUnlock = Singleton<Globals>.Instance.V.avatarUnlock;
		if(avatarUnlock != null)
		{
			StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(avatarUnlock.mapId, true);
			if(storageMap != null)
			{
				int maxLvId = storageMap.GetNewestLevel(false);
				if(maxLvId < avatarUnlock.levelId) {
					m_AvatarLocked.SetActive(true);
				}
			}else{
				m_AvatarLocked.SetActive(true);
			}
		}
		
		bool hasNewAvata = false;
        m_AvatarmRedPoint.SetActive(hasNewAvata);
	}
	
    /// <summary>
    /// A value of zero or below means no requirement. Otherwise it compares with the stored chef
    /// level: for example, level 5 against a requirement of 8 returns true.
    /// </summary>
    public bool IsLocked(int unlockChefLevel)
    {
	    if (unlockChefLevel > 0)
	    {
		    var lv = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.lv;
		    return lv < unlockChefLevel;
	    }

	    return false;
    }
    
	/// <summary>
	/// Looks the id up in the owned list that matches the avatar type; any type not listed in the
	/// switch returns false.
	/// </summary>
	public bool IsOwned(int tableId, AvatarType type)
	{
		var avatar = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
		var own = false;
		switch (type)
		{
			case AvatarType.Clothes:
				own = avatar.csowned.Contains(tableId);
				break;
			case AvatarType.Adornment:
				own = avatar.asowned.Contains(tableId);
				break;
			case AvatarType.HairStyle:
				own = avatar.hsowned.Contains(tableId);
				break;
		}

		return own;
	}
	
	/// <summary>
	/// Runs after the window has finished showing; the popup chain starts only from here, not from
	/// Start.
	/// </summary>
	public void OnShowEnd()
	{
        m_IslandTask.RefreshTaskState(false);
		
		m_ContactUsReadPoint.SetActive(Singleton<BackgroundDataManager>.Instance.m_HasUnreadMessage);
		CheckUIList();
	}
	
	/// <summary>
	/// The chain is built from the inside out, so the last wrapper applied runs first. The run
	/// order is: fb bind reward, reward letter, fan page reward, daily bonus, rate-us or like-us,
	/// the ad step, and finally finishing any unfinished store session while online. CheckAds and
	/// the other Check methods test their conditions now, while the chain is being built, not when
	/// their step is reached.
	/// </summary>
	private void CheckUIList()
	{
		Action checker = () =>
		{
			if(!Singleton<LoginManager>.Instance.IsOffline(false))
			{
				var  co = Singleton<StoreManager>.Instance.DealUnfinishedSession();
				if(co != null)
				{
					StartCoroutine(co);
				}
			}
		};
		checker = CheckAds(checker);
		// Saves the chain in a separate variable because the next line reassigns checker; a lambda
		// that captured checker itself would call itself.
		var afterRate = checker;
		checker = () => Singleton<BackgroundDataManager>.Instance.CanPopRateUsOrLikeUs(afterRate);
		checker = CheckDailyBonus(checker);
		checker = CheckFunpageReward(checker);
		checker = CheckReward(checker);
		checker = CheckFbBindReward(checker);

		if (checker != null)
		{
			checker();
		}
	}

	/// <summary>
	/// Wraps the next step only when the island controller exists, no story guide is running and
	/// the daily bonus can be shown; the popup's close callback continues the chain.
	/// </summary>
	private Action CheckDailyBonus(Action nextStep = null)
	{
		if (SingletonOnce<IslandController>.Instance != null &&
		    !SingletonOnce<IslandController>.Instance.IsInStoryGuide() &&
		    Singleton<DailyBonusManager>.Instance.CanShowDaiyBonus())
		{
			var oldStep = nextStep;
			return () => {
				Singleton<UIManager>.Instance.OpenPopWindow("daily_bonus/Prefabs/daily_bonus",
					callBack: oldStep);
			};
		}

		return nextStep;
	}

	/// <summary>
	/// On the first island entry it shows the enter-game interstitial, clears the flag and passes
	/// the next step through. Otherwise, after a successful level, outside the story guide and with
	/// a reward ad available, it returns a step that opens the reward-video popup. In every other
	/// case it shows the level-end interstitial and clears the level-success flag.
	/// </summary>
	private Action CheckAds(Action nextStep = null)
	{
		if(Singleton<BackgroundDataManager>.Instance.IsFirstEnterIsland)
		{
			Singleton<BackgroundDataManager>.Instance.IsFirstEnterIsland = false;
			Debug.Log("show interstitial ads at enter game");
			SingletonPersistent<AdsMan>.Instance.ShowInterstitalAds(GameInterstitialAdsPlace.Enter_game);
		}
		else 
		{
			if(Singleton<BackgroundDataManager>.Instance.IsLevelSuccessBack 
				&& !SingletonOnce<IslandController>.Instance.IsInStoryGuide()
				&& SingletonPersistent<AdsMan>.Instance.CanShowRewardAds(GameRewardVideoAdsPlace.Play_level_back))
			{
				var oldStep = nextStep;
				return () => {
					Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/Reward_video", callBack: oldStep); 
				};
			}
			else 
			{
				Debug.Log("play level end at island show interstitial ads");
				SingletonPersistent<AdsMan>.Instance.ShowInterstitalAds(GameInterstitialAdsPlace.Play_level_end);
				Singleton<BackgroundDataManager>.Instance.IsLevelSuccessBack = false;
			}
		}
		return nextStep;
	}
	
	/// <summary>
	/// The wrapped step gives the popup a reference to the current list and then sets the stored
	/// list to null, so the same rewards are not offered again.
	/// </summary>
	private Action CheckReward(Action nextStep = null) {
		if (Singleton<BackgroundDataManager>.Instance.RewardsList != null
		    && Singleton<BackgroundDataManager>.Instance.RewardsList.Count > 0) {
			var oldStep = nextStep;
			return () => {
				RewardLetterController.RewardLetterArg arg = new RewardLetterController.RewardLetterArg();
				arg.rewards = Singleton<BackgroundDataManager>.Instance.RewardsList;
				Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/thanks_letter", args: arg, callBack: oldStep);
				Singleton<BackgroundDataManager>.Instance.RewardsList = null;
			};
		}

		return nextStep;
	}
	
	/// <summary>
	/// Offered only on mobile, while online, with an account bound, and while the stored fbbind
	/// reward is 0 (unclaimed).
	/// </summary>
	private Action CheckFbBindReward(Action nextStep = null)
    {
        // fb绑定奖励
		if(DeviceHelper.IsIOSOrAndroid()
            && !Singleton<LoginManager>.Instance.IsOffline(false)
            && Singleton<SocialManager>.Instance.CheckBind(false))
		{
			var fbbindInStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().fbbind;
            if(fbbindInStorage.reward == 0)
            {
                var oldStep = nextStep;
                return () =>
                {
                    // The common atlas is loaded before the message box opens; if the props table
                    // entry is missing, the box opens with a null sprite.
                    ResourceManager.LoadCommonAtlas((atlas) =>
                    {
                        var table = TableManager.GetPropsByID(5);
                        Sprite sp = null;
                        if(table != null)
                        {
                            sp = atlas.GetSprite(table.icon);
                        }
                        var hint = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.key_fb_bind_reward), Singleton<Globals>.Instance.V.fbbindReward);
                        Singleton<UIManager>.Instance.ShowTextureMsgBox(sp, Singleton<Globals>.Instance.V.fbbindReward, hint, Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.common_ok), (arg) => 
                        {

                            // Confirming marks the reward as claimed, resets the global FbBindDt
                            // value to 0 and grants the diamonds, then continues the chain.
                            fbbindInStorage.reward = 1;
                            LocalStorage.SetGlobalInt("FbBindDt", 0);
                            Singleton<DiamondManager>.Instance.AddDiamond(Singleton<Globals>.Instance.V.fbbindReward, "binding_fb");

                            if(oldStep != null)
                            {
                                oldStep();
                            }

                        });
                    });
                };
            }
        }

        return nextStep;
    }
	
    /// <summary>
    /// Always returns a step, even when nextStep is null; FanpageRewardHelper receives the next
    /// step and decides whether to show anything.
    /// </summary>
    private Action CheckFunpageReward(Action nextStep = null)
    {
        return () =>
        {
            var step = nextStep;
            FanpageRewardHelper.GetRewardInLaunch(step);
        };
    }

	/// <summary>
	/// When a promotion can be opened, it shows and logs the button, and wraps the next step only
	/// if automatic opening is allowed. Otherwise it hides the button and passes the step through.
	/// </summary>
	private Action CheckPromotion(Action nextStep = null)
    {
        var isVideo = Singleton<PromotionManager>.Instance.CanOpenPromotion();
		var promotion = Singleton<PromotionManager>.Instance.GetCurrentPromotion();
        if(isVideo && promotion != null)
        {
			if(m_PromotionGameObject != null)
        	{
				m_PromotionGameObject.SetActive(true);
				Singleton<LogMan>.Instance.UIClickRecord(
					UIClick.UI_CLICK_SHOW_PROMOTION, string.Empty, string.Empty, "promotion");
        	}
			if(Singleton<PromotionManager>.Instance.CanAutoOpen())
			{
				var oldStep = nextStep;
				return () => {
					Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CLICK_PROMOTION, promotion.appName, "auto", "promotion");
					Singleton<PromotionManager>.Instance.OpenPromotion(oldStep, true);
				};
			}

        } 
		else if(m_PromotionGameObject != null)
        {
			m_PromotionGameObject.SetActive(false);
        }

		return nextStep;
    }

	/// <summary>
	/// Asks the server for gifts. On success it raises GiftBoxChangeEvent, which is true when the
	/// returned data list is not empty. The failure callback does nothing.
	/// </summary>
	private void GetGiftTo()
	{
		var request = new C2SGetGiftTo();
		Singleton<NetworkManager>.Instance.Send(request, (obj, response) =>
		{
			var tempRes = obj as S2CGetGiftTo;
			var errNo = obj.errno;
			if (errNo == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
			{
				EventManager.Instance.Trigger<GiftBoxChangeEvent>().Data(tempRes.data.Count > 0).Trigger();
			}
		}, (arg1, arg2) =>
		{
		});
	}
}

/// <summary>
/// Serializable record of one reward letter; the field names are kept exactly as they are so
/// serialized data maps onto them.
/// </summary>
[Serializable]
public class LetterRewards
{
    // The type of a letter from the server's /reward list.
    public enum LetterType
    {
        /// <summary>
        /// The value 4 is the type number this enum gives to the like-us dialog reward.
        /// </summary>
        Like_Us_Dialog_Reward = 4,
    }

    [Serializable] public class RewardContent
	{
	    public int energy;
	    public int diamond;
	    public int coin;
	}
	
    [Serializable] public class Info
	{
	    public string title;
	    public string message;
	}

	public string _id;
	public string updatedAt;
	public string createdAt;
	public int playerId;
	public RewardContent content;
	public Info info;
	/// <summary>
	/// Holds a raw number meant to be compared with LetterType values.
	/// </summary>
	public int type;
	public int status;
	public int __v;
}
