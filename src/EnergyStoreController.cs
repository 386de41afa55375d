/*
 * Shows the energy shop pop-up: it reads the stored energy, switches between a full panel and a
 * recovery countdown, and offers either a diamond refill or a reward video. Which of those two is
 * offered is fixed once in Start by whether an ad can be shown. Update ticks the countdown and
 * calls OnEnergyChanged whenever it runs out, which re-fits the stored energy and reloads the
 * countdown. A reward video started from OnBuy pays out through OnNotify, which the window
 * receives only between the subscribe in Start and the unsubscribe in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyStoreController : UIPopWindow
    , IEventHandler<PlayRewardAdsEndEvent>
{
    public GameObject m_BuyObject;
    public GameObject m_SocialObject;
    public GameObject m_FullObject;
    public GameObject m_RecoverObject;
    public Text m_RecoverText;
    public Text m_PriceText;
    public GameObject m_DiamondBuy;
    public GameObject m_WatchVideo;
    /// <summary>
    /// Set by OnEnergyChanged; while true, Update stops counting down.
    /// </summary>
    bool isEnergyFull;
    /// <summary>
    /// Seconds until the next energy point, reloaded from storage by OnEnergyChanged.
    /// </summary>
    float countdown;
    /// <summary>
    /// Read once in Start; OnBuy uses it to pick the ad path or the diamond path, even if ad
    /// availability changes later.
    /// </summary>
    bool canWatchVideo;
    // Use this for initialization
    void Start()
    {
        m_PriceText.text = Singleton<Globals>.Instance.V.energyPrice.ToString();
        OnEnergyChanged();

        canWatchVideo = SingletonPersistent<AdsMan>.Instance.CanShowRewardAds(GameRewardVideoAdsPlace.Energy_reward);
        m_WatchVideo.SetActive(canWatchVideo);
        m_DiamondBuy.SetActive(!canWatchVideo);
        m_SocialObject.SetActive(true);

        EventManager.Instance.Subscribe<PlayRewardAdsEndEvent>(this);
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<PlayRewardAdsEndEvent>(this);
    }

    void Update()
    {
        if (!isEnergyFull)
        {
            // At zero the stored energy is re-fitted and, if it is still not full, the countdown
            // reloads; otherwise isEnergyFull turns true and Update skips this block from then on.
            if (countdown <= 0.0f)
            {
                OnEnergyChanged();
            }
            countdown -= Time.deltaTime;
            // Clamped so the text never shows a negative time; RoundToInt then turns, for example,
            // 61.4 seconds into 61.
            if (countdown < 0.0f)
            {
                countdown = 0.0f;
            }
            m_RecoverText.text = Utils.GetTimeString("%mm:%ss", Mathf.RoundToInt(countdown));
        }
    }

    void OnEnergyChanged()
    {
        StorageCurrency data = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        data.FitEnergy();//校正当前体力

        bool energyUnlimited = Singleton<EnergyManager>.Instance.IsEnergyUnlimit();
        isEnergyFull = data.IsEnergyFull();
        // Unlimited energy shows the full panel even when the stored count is below maximum.
        m_RecoverObject.SetActive(!isEnergyFull && !energyUnlimited);
        m_FullObject.SetActive(isEnergyFull || energyUnlimited);
        m_BuyObject.SetActive(!isEnergyFull && !energyUnlimited);

        // The countdown is only reloaded when energy is not full; a full store keeps the old
        // value, which Update no longer reads.
        if (!isEnergyFull)
        {
            countdown = data.GetRecoverEnergyTime();
        }
    }

    /// <summary>
    /// 发送按钮监听
    /// </summary>
    public void OnSend()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        Singleton<UIManager>.Instance.OpenPopWindow("Facebook/Prefabs/invite_friends", null, FriendTableType.SendGift);
    }

    /// <summary>
    /// 索取按钮监听
    /// </summary>
    public void OnAsk()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        Singleton<UIManager>.Instance.OpenPopWindow("Facebook/Prefabs/invite_friends", null, FriendTableType.AskGift);
    }

    /// <summary>
    /// 购买按钮监听
    /// </summary>
    public void OnBuy()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        // Diamond path: a failed charge opens the diamond store and leaves energy unchanged, while
        // a successful one fills energy to energyMax, refreshes and closes.
        if (!canWatchVideo)
        {
            StorageCurrency data = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
            //钻石不足
            if (!Singleton<DiamondManager>.Instance.CostDiamond(Singleton<Globals>.Instance.V.energyPrice, "buy_energy"))
            {
                Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/store", null, StoreProductType.Diamond);
                return;
            }
            //设置为最大值
            data.energies = Singleton<Globals>.Instance.V.energyMax;
            OnEnergyChanged();

            Close();
        }
        else
        {
            // Availability is checked again because it may have changed since Start; the reward
            // itself arrives later in OnNotify.
            if (SingletonPersistent<AdsMan>.Instance.CanShowRewardAds(GameRewardVideoAdsPlace.Energy_reward))
            {
                Debug.Log("EnergyStoreController OnBuy enter");
                SingletonPersistent<AdsMan>.Instance.ShowRewardAds(GameRewardVideoAdsPlace.Energy_reward);
            }
        }
    }

    public void OnNotify(PlayRewardAdsEndEvent message)
    {
        Debug.Log("EnergyStoreController OnPlayAdsEnd enter");
        // Only the energy ad place counts; each finished video adds one energy with source ads and
        // refreshes the panel, leaving the window open.
        if (message.place == GameRewardVideoAdsPlace.Energy_reward)
        {
            Singleton<EnergyManager>.Instance.AddEnergy(1, "ads");
            OnEnergyChanged();
            Debug.Log("EnergyStoreController OnPlayAdsEnd enter refresh");
        }
    }
}
