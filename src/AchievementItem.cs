/*
 * Draws one achievement row and collects its step rewards. SetData reads the saved progress for
 * the row's achievement id, or a zero default when nothing is saved yet, then fills in the name,
 * description, progress bar, step toggles and the diamond or coin reward, and decides whether the
 * collect button shows. OnCollect checks the same saved progress again, grants the current step's
 * reward, advances the step and redraws the row with animation. A finished look requested before
 * Start has found the Animator is stored and applied in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour
{
    public Button m_CollectButton;
    public GameObject m_Reward;
    public Image[] m_CommonIconImage;
    public Text m_NameText;
    public Text m_DescText;
    public Slider m_Progress;
    public Text m_ProgressText;
    public RewardItem m_RewardCoin;
    public RewardItem m_RewardDiamond;
    public ToggleItem[] m_ProgressToggles;
    public GameObject m_RedPoint;
    public RewardItem m_CollectCoin;
    public RewardItem m_CollectDiamond;

    TableAchievement m_Table;
    public Animator m_Animator;
    /// <summary>
    /// This flag and m_HasAnimation hold a finished state requested while m_Animator was still
    /// null, for Start to apply.
    /// </summary>
    bool m_IsFinished = false;
    bool m_HasAnimation = false;
    bool m_CanCollect = false;

    public string m_NormalState = "achievement_default";
    public string m_FinishedState = "achievement_complete";

    void Start()
    {
        m_Animator = GetComponent<Animator>();

        if (m_IsFinished)
            OnFinished(m_HasAnimation);
    }

    public void SetData(TableAchievement table, bool hasAnimation = false)
    {
        m_Table = table;

        TableTaskRule rule = TableManager.GetTaskRuleByID(table.taskId);

        StorageAchieve achieve = StorageManager.Instance.GetStorage().achieve;
        StorageAchieveItem storageItem = Utils.ArrayFind(achieve.steps, (obj) => { return obj.id == table.id; });

        if (storageItem == null)
        {
            // The default record is only used for display; it is not added to storage.
            storageItem = new StorageAchieveItem() { id = table.id, step = 0, v = 0 };
        }

        int currentStep = storageItem.step;
        bool isAllFinished = false;

        for (int i = 0; i < m_CommonIconImage.Length; ++i)
        {
            // Icons are chosen before currentStep is clamped below, so a fully finished
            // achievement uses its unclamped step index here.
            m_CommonIconImage[i].gameObject.SetActive(i == currentStep);
        }

        // Clamp to the last step for display: targets {10,50,100} with step 3 shows the 100 target
        // in its finished state.
        if (currentStep >= table.targets.Length)
        {
            isAllFinished = true;
            currentStep = table.targets.Length - 1;
            OnFinished(hasAnimation);
        }
        else
        {
            OnNormal();
        }

        int v = storageItem.v;
        int minValue = Mathf.Min(v, table.targets[currentStep]);
        int maxValue = table.targets[currentStep];

        // Uses the unclamped storageItem.step, so a fully finished achievement is never
        // collectable.
        m_CanCollect = (v >= maxValue && storageItem.step < table.targets.Length);

        m_NameText.text = LanguageManager.Instance.GetStringByKey(table.name);
        m_DescText.text = string.Format(LanguageManager.Instance.GetStringByKey(rule.desc), maxValue);
        // Any progress shows at least 5% of the bar: 1/50 gives 0.02, raised to 0.05, while 0
        // stays empty.
        m_Progress.value = minValue > 0 ? Mathf.Max((float)minValue / (float)maxValue, 0.05f) : 0.0f;
        m_ProgressText.text = string.Format("{0}/{1}", minValue, maxValue);
        m_CollectButton.gameObject.SetActive(m_CanCollect);
        m_Reward.SetActive(!isAllFinished && !m_CanCollect);
        m_RedPoint.SetActive(m_CanCollect);

        // Diamonds take precedence over coins; both reward arrays are indexed by the same step as
        // targets.
        if (table.rewardDiamonds != null && table.rewardDiamonds.Length > 0)
        {
            m_RewardCoin.IsActive = false;
            m_RewardDiamond.IsActive = !m_CanCollect;
            m_RewardDiamond.Reward = table.rewardDiamonds[currentStep];
            m_CollectCoin.IsActive = false;
            m_CollectDiamond.IsActive = m_CanCollect;
            m_CollectDiamond.Reward = table.rewardDiamonds[currentStep];
        }
        else if (table.rewardCoins != null && table.rewardCoins.Length > 0)
        {
            m_RewardCoin.IsActive = !m_CanCollect;
            m_RewardDiamond.IsActive = false;
            m_RewardCoin.Reward = table.rewardCoins[currentStep];
            m_CollectCoin.IsActive = m_CanCollect;
            m_CollectDiamond.IsActive = false;
            m_CollectCoin.Reward = table.rewardCoins[currentStep];
        }

        for (int i = 0; i < m_ProgressToggles.Length; ++i)
        {
            // Toggle i is lit when step i has been claimed and v still reaches targets[i]; with
            // targets {10,50,100}, step 2 and v 60, toggles 0 and 1 are lit.
            m_ProgressToggles[i].SetSelected(i < storageItem.step && !(v < table.targets[i]), hasAnimation);
        }
    }

    void OnFinished(bool hasAnimation)
    {
        if (m_Animator != null)
        {
            // With animation the finish trigger plays; without it the Animator jumps straight to
            // the finished state.
            if(hasAnimation)
            {
                m_Animator.SetTrigger("finish");
            }
            else
            {
                m_Animator.ResetTrigger("reset");
                Utils.JumpToAnimation(m_Animator, m_FinishedState, 1.0f, -1);
            }
        }
        else
        {
            // No Animator yet, so the request is kept for Start.
            m_HasAnimation = hasAnimation;
            m_IsFinished = true;
        }
    }

    /// <summary>
    /// Returns the row to its normal look, or cancels a pending finished state when no Animator is
    /// present.
    /// </summary>
    void OnNormal()
    {
        if (m_Animator != null)
            m_Animator.SetTrigger("reset");
        else
            m_IsFinished = false;
    }

    public void OnCollect()
    {
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        StorageAchieve achieve = StorageManager.Instance.GetStorage().achieve;
        // Only a saved record counts; without one nothing is granted.
        StorageAchieveItem storageItem = Utils.ArrayFind(achieve.steps, (obj) => { return obj.id == m_Table.id; });

        if (storageItem == null)
        {
            return;
        }

        int currentStep = storageItem.step;
        if (currentStep >= m_Table.targets.Length)
        {
            return;;
        }
        int v = storageItem.v;
        int maxValue = m_Table.targets[currentStep];
        // Guards against collecting when all steps are done or the current target is not reached.
        if (v < maxValue)
        {
            return;
        }

        if (m_Table.rewardDiamonds != null && m_Table.rewardDiamonds.Length > 0)
        {
            DiamondManager.Instance.AddDiamond(m_Table.rewardDiamonds[currentStep], "achievement", false, -1);
            UIUtils.ShowRewardEffect(PropsType.Diamond, m_Table.rewardDiamonds[currentStep], m_CollectDiamond.transform.position);
        }
        else if (m_Table.rewardCoins != null && m_Table.rewardCoins.Length > 0)
        {
            CoinManager.Instance.AddCoin(m_Table.rewardCoins[currentStep], "achievement", false, -1);
            UIUtils.ShowRewardEffect(PropsType.Coin, m_Table.rewardCoins[currentStep], m_CollectCoin.transform.position);

        }
        // v is left unchanged, so the same counter is compared against the next step's target.
        storageItem.step++;

        // Redraws with animation, which plays the finish transition if this was the last step.
        SetData(m_Table, true);
        EventManager.Instance.Trigger<DailyTaskProgressEvent>().Data(false).Trigger();
    }
}
