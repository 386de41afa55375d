/*
 * On launch, redeems a reward key from the scheme parameters with the server and shows the granted
 * rewards as a letter popup. If there is no key, the server returns a non-success code or the
 * request fails, the callback runs at once. On success the callback is handed to the popup
 * instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class FanpageRewardHelper
{
    /// <summary>
    /// 这个要打开就弹出。而个人中心的点击获得奖励用的是不一样的，个人中心那边要fb分享获得奖励后才能点击，不用callBack回调。
    /// </summary>
    /// <param name="callBack"></param>
    public static void GetRewardInLaunch(System.Action callBack)
    {
        string rk = Singleton<SchemeParams>.Instance.Exchange("rk", string.Empty);
        Debug.Log("rk = " + rk);
        // A missing key ends the flow here, with only the callback invoked.
        if (string.IsNullOrEmpty(rk))
        {
            if (callBack != null)
                callBack.Invoke();
            return;
        }

        C2SRewardKey packet = new C2SRewardKey();
        packet.rewardkey = rk;

        DebugUtil.Log("C2SREWARDKEY send.");
        Singleton<NetworkManager>.Instance.Send(packet, (S2CBaseProtocol obj, string response) =>
        {
            if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
            {
                // On success the response is cast to S2CRewardKey to read the granted amounts.
                S2CRewardKey content = obj as S2CRewardKey;

                LetterRewards rewards = new LetterRewards();
                rewards.content = new LetterRewards.RewardContent();
                KeyReward reward = content.data;
                // Only positive amounts are copied, so a zero grant leaves that letter field at
                // its default.
                if (reward.energy > 0)
                {
                    rewards.content.energy = reward.energy;
                }
                if (reward.diamond > 0)
                {
                    rewards.content.diamond = reward.diamond;
                }
                if (reward.coin > 0)
                {
                    rewards.content.coin = reward.coin;
                }
                rewards.info = new LetterRewards.Info();
                rewards.info.title = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_fanpage_title);
                rewards.info.message = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_fanpage_msg);
                List<LetterRewards> giftList = new List<LetterRewards>();
                giftList.Add(rewards);

                RewardLetterController.RewardLetterArg args = new RewardLetterController.RewardLetterArg();
                args.rewards = giftList;
                // Marks the letter as a fanpage reward for RewardLetterController.
                args.isFunPageRewards = true;
                // The callback is passed to OpenPopWindow rather than being invoked here.
                Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/thanks_letter", null, args, callBack);
            }
            else
            {
                if (callBack != null)
                    callBack.Invoke();
            }
        }, (long arg1, string arg2) =>
        {
            DebugUtil.Log("C2SREWARDKEY Net OnError.responseCode:{0},error:{1}", arg1, arg2);
            if (callBack != null)
                callBack.Invoke();
        });
    }
}
