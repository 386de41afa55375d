/*
 * Popup that offers a reward video for the Play_level_back placement. It subscribes to ad events
 * in Start and unsubscribes in OnDestroy. Watching shows an ad only when AdsMan allows it. Any
 * ad-end or ads-finish event closes the popup. A reward pack appears only for this placement and a
 * bonusId above 0. Closing with the button first records a UI click log.
 */
using UnityEngine;

public class RewardVideoController : UIPopWindow, IEventHandler<PlayRewardAdsEndEvent>, IEventHandler<CheckAdsFinishEvent>
{
    void Start()
    {
        EventManager.Instance.Subscribe<PlayRewardAdsEndEvent>(this);
        EventManager.Instance.Subscribe<CheckAdsFinishEvent>(this);
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<PlayRewardAdsEndEvent>(this);
        EventManager.Instance.Unsubscribe<CheckAdsFinishEvent>(this);
    }

    public void OnWatch()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Debug.Log("RewardVideoController OnWatch enter");
        if (SingletonPersistent<AdsMan>.Instance.CanShowRewardAds(GameRewardVideoAdsPlace.Play_level_back))
        {
            Debug.Log("RewardVideoController OnWatch enter show");
            SingletonPersistent<AdsMan>.Instance.ShowRewardAds(GameRewardVideoAdsPlace.Play_level_back);
        }
    }

    public void OnNotify(PlayRewardAdsEndEvent message)
    {
        Debug.Log("RewardVideoController OnPlayAdsEnd enter");
        // The popup closes even when the event belongs to another placement, since Close sits
        // outside this check.
        if (message.place == GameRewardVideoAdsPlace.Play_level_back)
        {
            if (message.bonusId > 0)
            {
                Utils.ShowReward(RewardPackType.VideoAds, "ads");
            }
            Debug.Log("RewardVideoController OnPlayAdsEnd enter refresh");
        }
        this.Close();
    }

    public void OnNotify(CheckAdsFinishEvent message)
    {
        this.Close();
    }

    protected override void OnBtnClose()
    {
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CLOSE_REWARD_VIDEO, string.Empty, string.Empty, string.Empty);
        base.OnBtnClose();
    }
}
