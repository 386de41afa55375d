/*
 * Pop-up that offers extra time or extra customers for diamonds, next to a star-progress bar for
 * the score so far. On open it reads the level result to pick the offer, its price and the bar
 * layout, and it records that the pop-up was shown. Buying charges diamonds, restarts customers,
 * marks the matching prop as used and switches the level to the extra-play state. Closing instead
 * moves the level on to the celebration.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelExtraController : UIPopWindow
{
    public GameObject m_MoreTime;
    public GameObject m_MoreCustomer;
    public Text m_BuyTip;
    public Text m_CostText;

    public Slider m_PercentSlider;
    public Image m_SliderImg;    //滑动进度器图片
    public GameObject[] m_StarNode;     //星星间隔
    public GameObject[] m_StarLightNode;    //达到星星时出现的星星粒子
    public Text m_StarText;  //跟随进度的现在的星星数目（底部）
    public GameObject m_HeadNode;
    public Text m_HeadText; //当前分数（顶部）

    public Button m_BuyButton;

    private int m_Cost;
    private int m_BuyStatus;

    /// <summary>
    /// Raises the opened event.
    /// </summary>
    protected override void OnOpened(object arg = null)
    {
        base.OnOpened(arg);

        LevelResult result = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
        // If both limits are positive, the customer branch runs second and wins with status 1. If
        // neither is, m_Cost stays 0 and m_BuyStatus keeps its default of 0.
        if (result.TimeLimit > 0)
        {
            TableProps props = TableManager.GetPropsByID(15);
            m_MoreTime.SetActive(true);
            m_MoreCustomer.SetActive(false);
            m_BuyTip.text = "+ " + string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_extra_time), props.extra);
            m_Cost = props.price;
            m_BuyStatus = 0;
        }
        if (result.CountLimit > 0)
        {
            TableProps props = TableManager.GetPropsByID(14);
            m_MoreTime.SetActive(false);
            m_MoreCustomer.SetActive(true);
            m_BuyTip.text = "+ " + string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_extra_count), props.extra);
            m_Cost = props.price;
            m_BuyStatus = 1;
        }

        m_CostText.text = m_Cost.ToString();

        // The bar fill is score over the three-star score, so 600 of 1200 fills half, and the
        // slider clamps anything above its maximum.
        float percent = ((float)result.TotalPoint / (float)result.Star3Point);
        m_PercentSlider.value = percent;

        float m_width = m_PercentSlider.GetComponent<RectTransform>().rect.width;
        float Star1Percent = (float)result.TargetPoint / (float)result.Star3Point;
        float Star1Pos = m_width * Star1Percent;
        // Despite their names, Star2Position and Star3Position mark the first-star and second-star
        // thresholds along the bar width. For a width of 400 with thresholds 300 and 600 out of
        // 1200, they come out at 100 and 200, and they are placed through the slider's transform.
        float Star2Position = m_width * result.Star1Point / result.Star3Point;
        float Star3Position = m_width * result.Star2Point / result.Star3Point;

        m_StarNode[0].transform.position = m_PercentSlider.transform.TransformPoint(new Vector3(Star2Position , 0, 0));
        m_StarNode[1].transform.position = m_PercentSlider.transform.TransformPoint(new Vector3(Star3Position, 0, 0));

        float PosX = 0f;
        float PosY = -m_StarText.GetComponent<RectTransform>().rect.height;
        // The bottom label moves to the next unreached star threshold and shows that threshold's
        // score. Once the second star is reached, it sits at the bar's end with the three-star
        // score.
        int star = 0;
        if (result.TotalPoint < result.Star1Point)//第一颗星之前
        {
            PosX = Star2Position;
            star = result.Star1Point;
        }
        else if (result.TotalPoint < result.Star2Point)//第一颗星和第二颗之间
        {
            PosX = Star3Position;
            star = result.Star2Point;
        }else
        {
            PosX = m_width;
            star = result.Star3Point;
        }
        m_StarText.transform.position = m_PercentSlider.transform.TransformPoint(new Vector3(PosX, PosY, 0));

        m_StarLightNode[0].SetActive(result.TotalPoint >= result.Star1Point);
        m_StarLightNode[1].SetActive(result.TotalPoint >= result.Star2Point);
        m_StarLightNode[2].SetActive(result.TotalPoint >= result.Star3Point);

        m_StarText.text = star.ToString();
        m_HeadText.text = result.TotalPoint.ToString();

        // Statistics mark the pop-up as shown on every open, tagged by offer type.
        LevelManager.Instance.StatisticData.extraCustomer.isPoped = true;
        LevelManager.Instance.StatisticData.extraCustomer.popedCount++;
        LevelManager.Instance.StatisticData.extraCustomer.status = m_BuyStatus == 0 ? "time" : "customer";
    }

    /// <summary>
    /// Raises the buy event.
    /// </summary>
    public void OnBuy()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        StorageCurrency curr = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        int preDiamond = curr.diamonds;
        // preDiamond is read before spending so that the click log carries the balance from before
        // the purchase.
        if (DiamondManager.Instance.CostDiamond(m_Cost, "buy_more"))
        {
            GameBehaviour behaviour = LevelManager.Instance.GetGameBehaviour();
            behaviour.GetCustomerManager().StartExtra();
            if (m_BuyStatus == 0)
            {
                BackgroundDataManager.Instance.UseLevelPropsInfo().UseMoreTimes = true;
            }
            else if (m_BuyStatus == 1)
            {
                BackgroundDataManager.Instance.UseLevelPropsInfo().UseMoreCustomers = true;
            }
            
            // The state change happens before base.OnBtnClose, which skips this class's override,
            // so closing after a purchase does not also send the level to the celebration.
            LevelManager.Instance.ChangeState(new LevelExtraState(LevelManager.Instance));
            LevelManager.Instance.StatisticData.extraCustomer.buyCount++;
            LogMan.Instance.UIClickRecord(UIClick.UI_CLICK_BUYMORE_USE_DIAMOND, preDiamond.ToString());
            base.OnBtnClose();
        }
        else
        {
            // When the charge fails, the pop-up stays open and the diamond store opens on top.
            UIManager.Instance.OpenPopWindow("store/Prefabs/store", null, StoreProductType.Diamond);
        }
    }

    /// <summary>
    /// Raises the close event.
    /// </summary>
    protected override void OnBtnClose()
    {
        // Declining the offer goes straight to the celebration state.
        LevelManager.Instance.ChangeState(new LevelCelebrateState(LevelManager.Instance));

        LogMan.Instance.UIClickRecord(UIClick.UI_CLICK_BUYMORE_CLOSE);
        
        base.OnBtnClose();
    }
}
