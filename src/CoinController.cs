using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coin controller.
/// </summary>
public class CoinController : UITopWindow
{
    public Text m_IncText;
    public Text m_DecText;

    /// <summary>
    /// Raises the opened event.
    /// </summary>
    /// <param name="arg">Argument.</param>
    protected override void OnOpened(object arg)
    {
        if (arg == null)
        {
            return;
        }

        int number = 0;
        int.TryParse(arg.ToString(), out number);

        Play(number);
    }

    /// <summary>
    /// Play the specified coins.
    /// </summary>
    /// <param name="coins">Coins.</param>
    public void Play(int coins)
    {
        m_IncText.gameObject.SetActive(coins >= 0);
        m_DecText.gameObject.SetActive(coins < 0);
        if (coins >= 0)
        {
            m_IncText.text = string.Format("+{0}", coins);
            if (m_Animator != null) m_Animator.SetTrigger("add");
        }
        else
        {
            m_DecText.text = coins.ToString();
            if (m_Animator != null) m_Animator.SetTrigger("minus");
        }
    }

    /// <summary>
    /// Plaies the end.
    /// </summary>
    public void PlayEnd()
    {
        Destroy(gameObject);
    }
}
