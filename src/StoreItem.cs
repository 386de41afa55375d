/*
 * Displays one shop product from a TableShop row. SetData fills the amount, price, localized
 * discount, deal badge and atlas icon, and keeps the row. OnProductClicked later hands that row to
 * StoreManager's purchase coroutine and logs the click. SetEffectOrder and HideEffect act on the
 * attached effect objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class StoreItem : MonoBehaviour
{
    public Action<TableShop> onItemClicked;

    public SpriteAtlas m_IconAtlas;

    public Text m_AmountText;
    public Text m_PriceText;
    public Text m_DiscountText;

    public Image m_IconImage;

    public GameObject m_BestObject;
    public GameObject m_PopularObject;
    public GameObject m_MoreObject;

    private TableShop table;

    public GameObject[] m_Effects;

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Adds order to each effect renderer's current sorting order rather than setting it, so two
    /// calls with 5 raise it by 10; null slots in m_Effects are skipped.
    /// </summary>
    public void SetEffectOrder(int order)
    {
        for (int i = 0; i < m_Effects.Length; ++i)
        {
            if (m_Effects[i] != null)
            {
                ParticleSystem ps = m_Effects[i].GetComponent<ParticleSystem>();
                Renderer renderer = ps.GetComponent<Renderer>();
                renderer.sortingOrder += order;
            }
        }
    }

    /// <summary>
    /// Deactivates every non-null effect object; nothing in this class turns them back on.
    /// </summary>
    public void HideEffect()
    {
        for (int i = 0; i < m_Effects.Length; ++i)
        {
            if (m_Effects[i] != null)
            {
                m_Effects[i].SetActive(false);
            }
        }
    }

    public void SetData(TableShop table)
    {
        // The row is kept so that OnProductClicked buys and logs this exact product later.
        this.table = table;

        m_AmountText.text = table.amount.ToString();
        m_PriceText.text = string.Format("${0}", table.price.ToString());
        // The discount is scaled by 100 before it goes into the localized discount template.
        m_DiscountText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_store_discount), table.discount*100);

        m_MoreObject.SetActive(false);
        // A best_deal of 1 shows the best-deal badge, 2 shows the popular badge, and any other
        // value shows neither; the "more" badge is always hidden here.
        m_BestObject.SetActive(table.best_deal == 1);
        m_PopularObject.SetActive(table.best_deal == 2);

        // Image
        m_IconImage.sprite = this.m_IconAtlas.GetSprite(table.image);
        // Resizes the image to the sprite's own pixel size, so the icon's layout follows the atlas
        // art.
        m_IconImage.SetNativeSize();
    }

    public void OnProductClicked()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        // BuyProduct returns a coroutine, or null when there is nothing to run. The coroutine is
        // started on this component, so it stops if this object is disabled or destroyed.
        IEnumerator buyEnumer = Singleton<StoreManager>.Instance.BuyProduct(table);
        if (buyEnumer != null)
        {
            StartCoroutine(buyEnumer);
        }

        // These run whether or not a purchase coroutine was started, and they need table to have
        // been set by SetData.
        SingletonPersistent<AdsMan>.Instance.SetAdBackground();
        Singleton<LogMan>.Instance.PurchaseStepRecord(table, null, "click_pay");
    }

    private void Test()
    {
        PurchaseSession session = new PurchaseSession(this.table.product_id, this.table.description);
        Debug.LogFormat("Add PurchaseSession productId:{0}", session.ProductId);
        session.SessionStart();
        session.PaymentId = "GPA.0000-0000-0000-00000";
        session.PurchaseSignature = "PURCHASE_SIGNATURE_PLACEHOLDER";
        session.PurchaseReceipt = "{\"orderId\":\"GPA.0000-0000-0000-00000\",\"packageName\":\"com.syriren.dragonio\",\"productId\":\"com.syriren.dragonio.testproduct\",\"purchaseTime\":1508823701012,\"purchaseState\":0,\"developerPayload\":\"ordinary buy\",\"purchaseToken\":\"PURCHASE_TOKEN_PLACEHOLDER\"}";
        session.CurrentState.OnEvent(session);
    }
}
