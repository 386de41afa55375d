/*
 * A pop-up opened with a new chef level as its argument. It shows that level's coin and gem
 * rewards from the chef level table and grants them when the OK button closes it. Once the window
 * has closed, a share is attempted through the share node.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChefLevelUpController : UIPopWindow
{
    public UnityEngine.U2D.SpriteAtlas m_IconAtlas;
    public Text m_LevelText;
    public GameObject m_CoinObject;
    public Text m_CoinText;
    public GameObject m_DiamondObject;
    public Text m_DiamondText;
    public Button m_OkButton;
    public ShareNodeController m_ShareNode;

    private TableChefLevel table;

    private void Start()
    {
        m_OkButton.onClick.AddListener(OnBtnClose);
    }

    protected override void OnOpened(object arg)
    {
        // The open argument must be a boxed int; any other type fails this cast.
        int level = (int)arg;
        SetData(level);

        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.LevelUp, true);
    }


    protected override void OnClosed()
    {
        base.OnClosed();
        m_ShareNode.TryToShare();
    }

    private void SetData(int level)
    {
        table = TableManager.GetChefLevelByID(level);

        m_LevelText.text = level.ToString();
        // When a row has zero coins or gems, that reward's object is hidden, although its text is
        // still set.
        m_CoinObject.SetActive(table.coins > 0);
        m_DiamondObject.SetActive(table.gems > 0);
        m_CoinText.text = string.Format("X{0}", table.coins);
        m_DiamondText.text = string.Format("X{0}", table.gems);
    }

    protected override void OnShow()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_UpgradeLevel);
    }

    protected override void OnBtnClose()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        // Rewards are granted only after SetData has loaded a level row into table.
        if (table != null)
        {
            StorageCurrency storage = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
            if (table.coins > 0)
            {
                Singleton<CoinManager>.Instance.AddCoin(table.coins, "level_up");
                // preCoins and preDiamonds are reduced by the granted amount only when they hold
                // at least that much, so this step never takes them below zero.
                if (storage.preCoins >= table.coins)
                {
                    storage.preCoins -= table.coins;
                }
            }
            if (table.gems > 0)
            {
                Singleton<DiamondManager>.Instance.AddDiamond(table.gems, "level_up");
                if (storage.preDiamonds >= table.gems)
                {
                    storage.preDiamonds -= table.gems;
                }
            }
        }
        base.OnBtnClose();
    }
}
