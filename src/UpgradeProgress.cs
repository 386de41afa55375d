/*
 * One progress bar for a single upgrade property. It picks the matching icon and sets a localized
 * description with the next-level increment, or with a max text when there is no next level. It
 * also sets two sliders showing the current and next values as fractions of the range between the
 * level-1 and max-level rows. Coin shows the from/to price numbers in place of an increment. A
 * null nextUpgrade stands for max level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeProgress : MonoBehaviour
{
    public Slider m_SliderBefore;
    public Slider m_SliderAfter;

    /// <summary>
    /// Icons are matched by array index to the integer value of UpgradePropertyType.
    /// </summary>
    [Header("capacity|cook|coin|burn|OutPutNum")]
    public GameObject[] m_IconObjects;

    public GameObject m_NumObject;
    public GameObject m_NumMaxObject;
    public Text m_NumFromText;
    public Text m_NumToText;
    public Text m_NumMaxText;
    public Text m_DescText;

    public void Show(TableUpgrade currentUpgrade, TableUpgrade nextUpgrade, TableUpgrade minUpgrade, TableUpgrade maxUpgrade, UpgradePropertyType type)
    {
        gameObject.SetActive(true);

        float max = 0;
        float current = 0;
        float next = 0;

        SetIcon(type);

        m_NumObject.SetActive(false);
        m_NumMaxObject.SetActive(false);

        // This is the default suffix at max level; each case replaces it with the increment when a
        // next row exists.
        var upgradeMax = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.upgrade_desc_max);

        switch (type)
        {
            case UpgradePropertyType.Capacity:
                // Values are distances from the level-1 row, so both rising and falling properties
                // fill the bar. Example: capacity min 10, max 30, current 15 and next 20 give max
                // 20, current 5 and next 10, so the sliders are 0.25 and 0.5.
                max = Mathf.Abs(maxUpgrade.capacity - minUpgrade.capacity);
                current = Mathf.Abs(currentUpgrade.capacity - minUpgrade.capacity);
                if (nextUpgrade != null)
                {
                    next = Mathf.Abs(nextUpgrade.capacity - minUpgrade.capacity);
                    // Capacity shows the raw per-level difference, e.g. 20 − 15 = 5.
                    upgradeMax = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.upgrade_desc_number),
                        nextUpgrade.capacity - currentUpgrade.capacity);
                }
                SetDesc(currentUpgrade.desCapacity, upgradeMax);
                break;
            case UpgradePropertyType.CookTime:
                max = Mathf.Abs(maxUpgrade.cookTime - minUpgrade.cookTime);
                current = Mathf.Abs(currentUpgrade.cookTime - minUpgrade.cookTime);
                if (nextUpgrade != null)
                {
                    next = Mathf.Abs(nextUpgrade.cookTime - minUpgrade.cookTime);
                    // Times show the step as a rounded percent of the full range. Example:
                    // cookTime min 60, max 20, current 50 and next 40 give max 40, current 10 and
                    // next 20, so the step is 10 / 40 × 100 = 25.
                    upgradeMax = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.upgrade_desc_percent),
                        Mathf.RoundToInt(Mathf.Abs(next - current) / max * 100));
                }
                SetDesc(currentUpgrade.desCookTime, upgradeMax);
                break;
            case UpgradePropertyType.Coin:
                m_DescText.text = currentUpgrade.desOutputCount;
                max = Mathf.Abs(maxUpgrade.foodPrice - minUpgrade.foodPrice);
                current = Mathf.Abs(currentUpgrade.foodPrice - minUpgrade.foodPrice);
                if (nextUpgrade != null)
                {
                    next = Mathf.Abs(nextUpgrade.foodPrice - minUpgrade.foodPrice);
                    // Coin shows the price itself going from current to next; at max level it
                    // shows only the current price.
                    m_NumObject.SetActive(true);
                    m_NumFromText.text = currentUpgrade.foodPrice.ToString();
                    m_NumToText.text = nextUpgrade.foodPrice.ToString();
                }
                else
                {
                    m_NumMaxObject.SetActive(true);
                    m_NumMaxText.text = currentUpgrade.foodPrice.ToString();
                }
                SetDesc(currentUpgrade.desFoodPrice);
                break;
            case UpgradePropertyType.OutPutNum:
                max = Mathf.Abs(maxUpgrade.outputCount - minUpgrade.outputCount);
                current = Mathf.Abs(currentUpgrade.outputCount - minUpgrade.outputCount);
                if (nextUpgrade != null)
                {
                    next = Mathf.Abs(nextUpgrade.outputCount - minUpgrade.outputCount);
                    // Output count shows the raw per-level difference, like capacity.
                    upgradeMax = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.upgrade_desc_number),
                        nextUpgrade.outputCount - currentUpgrade.outputCount);
                }
                SetDesc(currentUpgrade.desOutputCount, upgradeMax);
                break;
            case UpgradePropertyType.BurnTime:
                max = Mathf.Abs(maxUpgrade.burnTime - minUpgrade.burnTime);
                current = Mathf.Abs(currentUpgrade.burnTime - minUpgrade.burnTime);
                if (nextUpgrade != null)
                {
                    next = Mathf.Abs(nextUpgrade.burnTime - minUpgrade.burnTime);
                    upgradeMax = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.upgrade_desc_percent), 
                        Mathf.RoundToInt(Mathf.Abs(next - current) / max * 100));
                }
                SetDesc(currentUpgrade.descBurnTime, upgradeMax);
                break;
        }

        // At max level, or with a zero range, the bar shows full before and empty after.
        if (nextUpgrade == null || max <= 0)
        {
            m_SliderBefore.value = 1;
            m_SliderAfter.value = 0;
        }
        else
        {
            m_SliderBefore.value = current / max;
            m_SliderAfter.value = next / max;
        }
    }

    private void SetDesc(string descKey,string increments)
    {
        // Joins the localized description and the increment with a single space.
        m_DescText.text = string.Format("{0} {1}", Singleton<LanguageManager>.Instance.GetStringByKey(descKey), increments);
    }

    private void SetDesc(string descKey)
    {
        m_DescText.text = Singleton<LanguageManager>.Instance.GetStringByKey(descKey);
    }


    private void SetIcon(UpgradePropertyType type)
    {
        // With no icon array nothing changes; otherwise only the icon whose index equals the type
        // stays active.
        if (m_IconObjects == null) return;
        for (int i = 0; i < m_IconObjects.Length; i++)
        {
            m_IconObjects[i].SetActive(i == (int)type);
        }
    }
}
