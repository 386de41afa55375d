/*
 * Shows the first of a list of letter rewards in a popup and lets the player collect it. The item
 * type is chosen with coins first, then diamonds, then energy. A negative energy count stands for
 * an unlimited-energy duration and is shown as a time. Fun-page rewards are granted locally. Other
 * rewards are granted only after the server confirms this reward's id. The remaining rewards are
 * stored in BackgroundDataManager and a CheckRewardEvent is raised.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardLetterController : UIPopWindow
{
    public Text m_TitleText;
    public Text m_ContentText;
    public Text m_NameText;
    public Text m_RewardText;
    public enum ItemType
    {
        Energy = 0,
        Coin = 1,
        Diamond = 2,
        LikeUs = 4
    }

    public enum RewardStatus
    {
        Sent = 0,
        Claimd = 1
    }

    /// <summary>
    /// Passed as the open argument. Setting isFunPageRewards to true skips the server claim
    /// entirely.
    /// </summary>
    public class RewardLetterArg
    {
        public List<LetterRewards> rewards;
        public bool isFunPageRewards = false;
    }

    public GameObject m_CoinNode;
    public GameObject m_DiamondNode;
    public GameObject m_EnergyNode;
    public GameObject m_EnergyUnlimitNode;
    private LetterRewards m_Reward;
    private List<LetterRewards> m_RewardList;
    private RewardLetterArg m_RewardLetterArg;
    /// <summary>
    /// Set on the first collect tap so repeated taps send nothing. Only the network error callback
    /// resets it, which allows a retry. Every other path closes the window.
    /// </summary>
    private bool m_IsClaiming;
    private ItemType m_ItemType;
    private int m_ItemCount;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        this.m_RewardLetterArg = (RewardLetterArg)arg;
        List<LetterRewards> rewards = this.m_RewardLetterArg.rewards;
        // An empty list closes the popup at once, before any field is read.
        if (rewards.Count == 0)
        {
            Debug.Log("RewardLetterController rewards is empty");
            this.OnBtnClose();
            return;
        }
        // The first reward is displayed. The rest go into a new list, so removing the first entry
        // leaves the caller's list untouched.
        this.m_Reward = rewards[0];
        if (rewards.Count > 0)
        {
            m_RewardList = new List<LetterRewards>(rewards);
            m_RewardList.RemoveAt(0);
        }
        if (this.m_Reward.content != null)
        {
            // Only one item type is used per letter. If content has no positive coin or diamond
            // and zero energy, the fields keep their defaults: ItemType.Energy (the 0 value) and a
            // count of 0.
            if (this.m_Reward.content.coin > 0)
            {
                this.m_ItemType = ItemType.Coin;
                this.m_ItemCount = this.m_Reward.content.coin;
            }
            else if (this.m_Reward.content.diamond > 0)
            {
                this.m_ItemType = ItemType.Diamond;
                this.m_ItemCount = this.m_Reward.content.diamond;
            }
            else if (this.m_Reward.content.energy > 0 || this.m_Reward.content.energy < 0)
            {
                this.m_ItemType = ItemType.Energy;
                this.m_ItemCount = this.m_Reward.content.energy;
            }
        }
        else if (this.m_Reward.type == (int)LetterRewards.LetterType.Like_Us_Dialog_Reward)
        {
            this.m_ItemType = ItemType.Energy;
            // A like-us reward is negated, so it always takes the unlimited-energy path. For
            // example, a likeusReward of 3600 stores -3600, displays 3600 as a time, and
            // collecting it calls SetEnergyUnlimit(3600).
            this.m_ItemCount = -Singleton<Globals>.Instance.V.likeusReward;
        }
        else
        {
            Debug.Log("RewardLetterController item is null");
            this.OnBtnClose();
        }

        if (this.m_Reward.type == (int)LetterRewards.LetterType.Like_Us_Dialog_Reward)
        {
            if (this.m_Reward.info == null)
            {
                this.m_Reward.info = new LetterRewards.Info();
            }
            // The default title and message are filled in only when the letter has no message of
            // its own. An existing title is overwritten in that case.
            if (string.IsNullOrEmpty(this.m_Reward.info.message))
            {
                this.m_Reward.info.title = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_facebook_rewardTitle);
                this.m_Reward.info.message = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_facebook_rewardMsg);
            }
        }

        if (this.m_Reward.info != null)
        {
            this.m_TitleText.text = this.m_Reward.info.title;
            this.m_ContentText.text = this.m_Reward.info.message;
        }
        this.m_CoinNode.SetActive(this.m_ItemType == ItemType.Coin);
        this.m_DiamondNode.SetActive(this.m_ItemType == ItemType.Diamond);
        this.m_EnergyNode.SetActive(this.m_ItemType == ItemType.Energy);
        // A negative count switches the label to an hh:mm:ss time built from the positive value
        // and shows the unlimited-energy node.
        if (this.m_ItemCount < 0)
        {
            this.m_EnergyUnlimitNode.SetActive(true);
            int handleTimeDt = -this.m_ItemCount;
            string time = Utils.GetTimeString("%hh:%mm:%ss", handleTimeDt);
            this.m_RewardText.text = time;
        }
        else
        {
            this.m_RewardText.text = this.m_ItemCount.ToString();
        }
    }

    public void OnCollect()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        if (this.m_IsClaiming)
        {
            return;
        }

        this.m_IsClaiming = true;

        if (this.m_RewardLetterArg.isFunPageRewards)
        {
            ClaimFunPageReward();
            OnBtnClose();
            return;
        }

        // The claim request carries only this letter's id. The other rewards are not claimed here.
        C2SClaimRewards protocolData = new C2SClaimRewards();
        protocolData.rewardIds = new List<string>();
        protocolData.rewardIds.Add(this.m_Reward._id);
        DebugUtil.Log("C2SClaimRewardsrotocol send {0}", JsonUtility.ToJson(protocolData));
        Singleton<NetworkManager>.Instance.Send(protocolData, (obj, response) =>
        {
            // The window closes as soon as any response arrives, before the error code or the data
            // are checked.
            this.OnBtnClose();
            if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
            {
                // A reward is granted only when the reply holds an entry with this reward's id and
                // a true status. A success code alone is not enough.
                bool result = false;
                S2CClaimRewards request = obj as S2CClaimRewards;
                var data = request.data;
                if ( data.Count >0)
                {
                    var tempData = data.Find((ClaimRrwards re) => { return re.id == this.m_Reward._id; });
                    if (tempData != null)
                    {
                        if (tempData.status)
                        {
                            result = true;
                        }
                    }
                }

                if (result)
                {
                    if (this.m_ItemType == ItemType.Coin)
                    {
                        Singleton<CoinManager>.Instance.AddCoin(this.m_ItemCount, EnumCoinFromType.thank_letter);
                    }
                    else if (this.m_ItemType == ItemType.Diamond)
                    {
                        Singleton<DiamondManager>.Instance.AddDiamond(this.m_ItemCount, EnumCoinFromType.thank_letter);
                    }
                    else if (this.m_ItemType == ItemType.Energy)
                    {
                        if (this.m_ItemCount > 0)
                        {
                            Singleton<EnergyManager>.Instance.AddEnergy(this.m_ItemCount, EnEnergyFrom.thank_letter);
                        }
                        else
                        {
                            Singleton<EnergyManager>.Instance.SetEnergyUnlimit(-this.m_ItemCount);
                        }
                    }

                    if (this.m_Reward.type == (int)LetterRewards.LetterType.Like_Us_Dialog_Reward)
                    {
                        // After a like-us claim, storage is marked as liked and the stored
                        // LikeUsDt value is reset to 0.
                        StorageLikeUs storageLikeUs = SingletonPersistent<StorageManager>.Instance.GetStorage().like;
                        storageLikeUs.liked = 1;
                        LocalStorage.SetGlobalInt("LikeUsDt", 0);
                    }
                }
                // Remaining rewards are handed on through RewardsList along with a
                // CheckRewardEvent. When none are left, RewardsList is set to null. Both happen
                // only on a success code, even if this reward itself was not granted.
                if (m_RewardList.Count > 0)
                {
                    Singleton<BackgroundDataManager>.Instance.RewardsList = m_RewardList;
                    EventManager.Instance.Trigger<CheckRewardEvent>().Data().Trigger();
                }
                else
                {
                    Singleton<BackgroundDataManager>.Instance.RewardsList = null;
                }

            }
        }, (arg1, arg2) =>
        {
            this.m_IsClaiming = false;
            DebugUtil.Log("C2SClaimRewards Net OnError.responseCode:{0},error:{1}", arg1, arg2);
        });
    }

    /// <summary>
    /// Grants the same items as the server path, but tags them with the reward_letter source
    /// instead of thank_letter.
    /// </summary>
    private void ClaimFunPageReward()
    {
        if (this.m_ItemType == ItemType.Coin)
        {
            Singleton<CoinManager>.Instance.AddCoin(this.m_ItemCount, EnumCoinFromType.reward_letter);
        }
        else if (this.m_ItemType == ItemType.Diamond)
        {
            Singleton<DiamondManager>.Instance.AddDiamond(this.m_ItemCount, EnumCoinFromType.reward_letter);
        }
        else if (this.m_ItemType == ItemType.Energy)
        {
            if (this.m_ItemCount > 0)
            {
                Singleton<EnergyManager>.Instance.AddEnergy(this.m_ItemCount, EnEnergyFrom.reward_letter);
            }
            else
            {
                Singleton<EnergyManager>.Instance.SetEnergyUnlimit(-this.m_ItemCount);
            }
        }
    }
}
