/*
 * Keeps a coin label in step with the stored coin balance. Start subscribes to currency-change
 * events and writes the balance straight into the label. Later coin or all-currency notifications
 * call UpdateCoins, which reads the shown number back from the label and tweens from it to the
 * stored value over 0.3 seconds. OnDestroy unsubscribes, so the subscribe and unsubscribe calls
 * must stay paired.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCurrencyController : MonoBehaviour, IEventHandler<CurrencyChangedEvent>
{
    public Text m_CoinText;

    private void Start()
    {
        EventManager.Instance.Subscribe(this);

        StorageCurrency currencyInfo = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        m_CoinText.text = currencyInfo.coins.ToString();
    }

    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe(this);
    }

    public void UpdateCoins()
    {
        if (m_CoinText != null)
        {
            StorageCurrency currencyInfo = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
            
            int curCoins = 0;
            // The label text is the only record of the shown value, so if it does not parse, the
            // tween starts from 0.
            int.TryParse(m_CoinText.text, out curCoins);
            if (curCoins != currencyInfo.coins)
            {
                ShowTextAnimation(curCoins, currencyInfo.coins);
            }
        }
    }

    private void ShowTextAnimation(int from, int to)
    {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "time", 0.3f,
            "onupdatetarget", gameObject,
            "onupdate", "CoinUpdateCallBack"
        ));
    }

    /// <summary>
    /// Invoked by name through the tween's onupdate setting, so renaming it stops the label from
    /// updating.
    /// </summary>
    private void CoinUpdateCallBack(int value)
    {
        m_CoinText.text = value.ToString();
    }

    public void Show()
    {
        if (gameObject != null)
        {
            gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }
    }

    public void DestroySelf()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    public void OnNotify(CurrencyChangedEvent msg)
    {
        switch (msg.type)
        {
            case CurrencyChangedEvent.CurrencyType.All:
            case CurrencyChangedEvent.CurrencyType.Coin:
                {
                    UpdateCoins();
                }
                break;
        }
    }
}
