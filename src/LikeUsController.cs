/*
 * Runs the like-us popup. On open it stores an optional callback from the argument and records
 * statistics. The like button opens a configured page, and the decline button closes the popup.
 * After a like, if storage shows no earlier like, a like request is sent, and on success pending
 * rewards are fetched. Matching rewards are shown in a thanks-letter popup that takes the
 * callback; on every other path the window closes through CloseWindow with the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using JALDATIX;

public class LikeUsController : UIPopWindow
{
    public System.Action likeUsCallBack;
    
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        // An argument that is not an Action becomes null through the as cast, leaving no callback.
        if (arg != null)
            likeUsCallBack = arg as System.Action;

        SingletonPersistent<AdsMan>.Instance.SetAdBackground();

        //logic statistics
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_LIKE_OPEN, string.Empty, string.Empty, string.Empty);
        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.LikeUs, true);
    }

    public void OnLikeUs()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(
            EnumAudioKey.snd_BtnNormal, false, false, null, 0, true);

		Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_LIKE_LIKE, string.Empty, string.Empty, string.Empty);
        // like us 打点
        Singleton<LogMan>.Instance.LikeUsRecord("likeus");

        Application.OpenURL(Singleton<Globals>.Instance.V.fanPageUrl);
        SendLikeUs();
    }

    public void OnNo()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(
            EnumAudioKey.snd_BtnNormal, false, false, null, 0, true);

		Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_LIKE_NOTHANKS, string.Empty, string.Empty, string.Empty);
        // like us 打点
        Singleton<LogMan>.Instance.LikeUsRecord("close");

        CloseWindow();
    }

    private void CloseWindow()
    {
        // Assigns m_CallBack before Close so the window closes with the like-us callback; the
        // reward path in GetReward calls Close directly and gives the callback to the letter popup
        // instead.
        m_CallBack = likeUsCallBack;
        Close();
    }

    private void SendLikeUs()
    {
        StorageLikeUs storage = SingletonPersistent<StorageManager>.Instance.GetStorage().like;
        // The request is sent only when a stored liked value of 0 exists; a missing record or any
        // other value closes straight away.
        if (storage != null && storage.liked == 0)
        {
            // 发送like请求
            C2SLikeUs request = new C2SLikeUs();
            Singleton<NetworkManager>.Instance.Send(request,
            (S2CBaseProtocol obj, string response) => {
                if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    // CloseWindow is passed as the fallback, so the window still closes whenever
                    // no reward letter is shown.
                    GetReward(CloseWindow);
                }
                else
                {
                    CloseWindow();
                }
            }, (arg1, arg2) =>
            {
                Debug.LogWarningFormat("C2SLikeUs: error. errno = {0}, msg = {1}", arg1, arg2);
                // The indicator is hidden on a transport error before closing.
                Singleton<UIManager>.Instance.HideIndicator();
                CloseWindow();
            });
        }
        else
        {
            CloseWindow();
        }
    }

    private void GetReward(System.Action callBack)
    {
        // 获取奖励
        C2SGetRewards getRewardRequest = new C2SGetRewards();
        DebugUtil.Log("C2SGetRewards send.");
        Singleton<NetworkManager>.Instance.Send(getRewardRequest,
        (S2CBaseProtocol obj, string response) =>
        {
            if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
            {
                S2CGetRewards getRewardsProtocol = obj as S2CGetRewards;
                if (getRewardsProtocol != null && getRewardsProtocol.data != null && getRewardsProtocol.data.Count > 0)
                {
                    List<LetterRewards> rewards = new List<LetterRewards>();
                    for (int i = 0; i < getRewardsProtocol.data.Count; i++)
                    {
                        // Keeps only entries with status 0 and type 4; for three entries where one
                        // matches, the list holds one reward. Its title and message are replaced
                        // with localized texts before display.
                        if (getRewardsProtocol.data[i].status == 0 &&
                            getRewardsProtocol.data[i].type == 4)
                        {
                            // 使用facebook奖励的标题和内容
                            getRewardsProtocol.data[i].info.title = Singleton<LanguageManager>.Instance.
                                GetStringByKey(EnumTextKey.ui_facebook_rewardTitle);
                            getRewardsProtocol.data[i].info.message = Singleton<LanguageManager>.Instance.
                                GetStringByKey(EnumTextKey.ui_facebook_rewardMsg);
                            rewards.Add(getRewardsProtocol.data[i]);
                        }
                    }

                    if (rewards.Count > 0)
                    {
                        // 打开奖励窗口
                        RewardLetterController.RewardLetterArg tmpArg = new RewardLetterController.RewardLetterArg();
                        tmpArg.rewards = rewards;
                        // The letter popup takes over the callback, so this window closes without
                        // it and returns early to skip the fallback.
                        Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/thanks_letter", null, tmpArg, likeUsCallBack);
                        Close();
                        return;
                    }
                }
                // Reached on success with no matching reward, so the fallback still closes the
                // window.
                callBack();
            }
            else
            {
                callBack();
            }
        }, (arg1, arg2) =>
        {
            // A failed reward request also falls back to closing.
            callBack();
            DebugUtil.Log("C2SGetRewards Net OnError.responseCode:{0},error:{1}", arg1, arg2);
        });
    }
}
