/*
 * Shows a price on a buy button, together with either a coin icon or a diamond icon, never both.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 商品栏的选项卡购买按钮
/// </summary>
public class DressupProductButton : MonoBehaviour
{
    public Image m_CoinImage;
    public Image m_DiamondImage;
    public Text m_Text;

    public void SetPrice(float amount, bool isDiamond)
    {
        m_Text.text = amount.ToString();
        m_CoinImage.gameObject.SetActive(!isDiamond);
        m_DiamondImage.gameObject.SetActive(isDiamond);
    }
}
