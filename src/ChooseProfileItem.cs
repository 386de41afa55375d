/*
 * Fills one side of the profile-choice popup from a Storage: last upload time, level, experience
 * progress, diamonds and coins.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseProfileItem : MonoBehaviour
{

    public Text m_UploadTimeText;
    public Slider m_ExpSlider;
    public Text m_LvText;
    public Text m_ExpText;
    public Text m_TagText;
    public Text m_DiamondTxt;
    public Text m_CoinText;

    public void SetData(Storage data)
    {
        // The last entry of updatingPath is read as a millisecond timestamp, and an empty path
        // shows "-".
        if (data.upgrade.updatingPath.Count > 0)
        {
            var time = data.upgrade.updatingPath[data.upgrade.updatingPath.Count - 1];
            var date = Utils.ParseTimeMilliSecond(time);
            m_UploadTimeText.text = date.ToString();
        }
        else
        {
            m_UploadTimeText.text = "-";
        }

        m_LvText.text = data.currency.lv.ToString();
        SetExp(data);

        m_DiamondTxt.text = data.currency.diamonds.ToString();
        m_CoinText.text = data.currency.coins.ToString();
    }

    /// <summary>
    /// Experience is shown against the next level's requirement. For example, lv 4 and exp 30 with
    /// level 5 needing 120 gives "30/120" and a slider of 0.25. With no next-level row or a zero
    /// requirement, needExp falls back to exp and the bar shows full.
    /// </summary>
    void SetExp(Storage data)
    {
        var lv = data.currency.lv;
        var exp = data.currency.exp;
        var table = TableManager.GetChefLevelByID(lv + 1);
        int needExp = exp;
        if (table != null && table.exp != 0)
        {
            needExp = table.exp;
        }

        m_ExpText.text = string.Format("{0}/{1}", exp, needExp);
        m_ExpSlider.value = needExp != 0 ? (float)exp / needExp : 1f;
    }
}
