/*
 * Runs the pop-up for buying one prop: OnOpened looks up the prop row from the id in a
 * PropsStorePara and fills price, amount, text and icon through SetData. OnBuy charges coins or
 * diamonds by the row's price type, adds the props to storage, shows a confirmation box and
 * closes. The caller's callback runs after the player confirms that box, or from OnClosed when
 * nothing was bought. It is cleared after running so it does not run twice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

/// <summary>
/// 道具界面控制类
/// </summary>
public class PropsStoreController : UIPopWindow
{
    /// <summary>
    /// Argument passed to OnOpened: the prop id to sell and an optional callback for when the
    /// window finishes.
    /// </summary>
    public class PropsStorePara
    {
        public System.Action m_CallBack = null;
        public int m_propId;
    }
    public SpriteAtlas m_PropsAtlas;
    public GameObject m_CoinObject;
    public GameObject m_DiamondObject;
    public Image m_IconImage;
    public Text m_PriceText;
    public Text m_NumText;
    public Text m_DescText;
    public Text m_TitleText;
    public GameObject m_Effect;
    private TableProps table;
    public PropsStorePara m_Para;
    /// <summary>
    /// Set by a successful OnBuy so that OnClosed leaves the callback to the purchase message box.
    /// </summary>
    bool m_IsBuyed;

    private void SetData(TableProps tp)
    {
        table = tp;
        m_CoinObject.SetActive(table.priceType == (int)StorePriceType.Coin);
        m_DiamondObject.SetActive(table.priceType == (int)StorePriceType.Diamond);
        m_PriceText.text = table.price.ToString();
        // The amount is shown with an X prefix, so an amount of 3 reads X3.
        m_NumText.text = string.Format("X{0}", table.amount);
        m_DescText.text = Singleton<LanguageManager>.Instance.GetStringByKey(table.description);

        if (m_TitleText != null)
        {
            // Rows without their own title fall back to the shared ui_shop_buff text.
            if (string.IsNullOrEmpty(table.title))
            {
                m_TitleText.text = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_shop_buff);
            }
            else
            {
                m_TitleText.text = Singleton<LanguageManager>.Instance.GetStringByKey(table.title);
            }
        }

        if (m_PropsAtlas != null)
        {
            m_IconImage.sprite = m_PropsAtlas.GetSprite(table.icon);
        }
    }

    void Start()
    {
        // Adds the parent canvas's sorting order to the particle renderer's order, so an effect at
        // 5 on a canvas at 100 ends at 105 and keeps its place relative to that canvas.
        Canvas sourceCanvas = this.gameObject.transform.parent.GetComponent<Canvas>();
        if (sourceCanvas != null)
        {
            m_Effect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder += sourceCanvas.sortingOrder;
        }
    }

    protected override void OnOpened(System.Object arg)
    {
        int propId = -1;
        // Without an argument no row is loaded and table stays null.
        if (arg == null)
        {
            Debug.LogError("Error: invalid arg. Props NOT found.");
            return;
        }

        // arg must be a PropsStorePara; the id in it selects the row.
        m_Para = arg as PropsStorePara;
        propId = m_Para.m_propId;

        //从arg中获取可视数据字典
        table = TableManager.GetPropsByID(propId);
        // Unknown ids also return before SetData, so the window keeps its prefab defaults.
        if (table == null)
        {
            Debug.LogFormat("Error: invalid arg {0}. Props NOT found.", propId);
            return;
        }

        //设置界面数据
        SetData(table);
    }

    public void OnBuy()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        StorageCurrency data = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        // Each branch returns early when the charge fails, so props are only added after coins or
        // diamonds were actually taken.
        switch ((StorePriceType)table.priceType)
        {
            case StorePriceType.Coin:
                {
                    //不能消耗，弹出提示框
                    if (!Singleton<CoinManager>.Instance.CostCoin(table.price, "buy_item", table.id))
                    {
                        Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.common_tips_needcoin, EnumTextKey.common_ok);
                        return;
                    }
                    break;
                }

            case StorePriceType.Diamond:
                {
                    if (!Singleton<DiamondManager>.Instance.CostDiamond(table.price, "buy_item", table.id))
                    {
                        //弹出购买钻石界面
                        Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/store", null, StoreProductType.Diamond);
                        return;
                    }
                    break;
                }

            // Price types other than coin and diamond charge nothing and give nothing.
            default:
                {
                    Debug.LogError("Invalid Currency Type. props id = " + table.id);
                    return;
                }
        }

        data.IncProps(table.id, table.amount, "buy_item");

        m_IsBuyed = true;
        string des = string.Empty;
        if (!string.IsNullOrEmpty(table.description))
        {
            des = Singleton<LanguageManager>.Instance.GetStringByKey(table.description);
        }
        // The callback runs from the box's confirm action rather than here, and is cleared so it
        // runs only once.
        Singleton<UIManager>.Instance.ShowTextureMsgBox(m_IconImage.sprite, table.amount, des, Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.common_ok),
            (arg) =>
            {
                if (m_Para != null && m_Para.m_CallBack != null)
                {
                    m_Para.m_CallBack();
                    m_Para.m_CallBack = null;
                }
            });

        Close();
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        m_Effect.SetActive(false);
        // Closing without a purchase still reports to the caller; the null check on m_Para covers
        // windows opened without an argument.
        if (!m_IsBuyed && m_Para != null && m_Para.m_CallBack != null)
        {
            m_Para.m_CallBack();
            m_Para.m_CallBack = null;
        }
    }
}
