/*
 * Looks up the level-target row whose value equals targetValue and shows its localized text, or
 * the fallback text when no row matches. The success and fail markers light only when showResult
 * is true, and at most one of them at a time.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 显示关卡的特殊目标(leveltarget表的uiDesc); 关卡没有这个目标时显示noTargetText(没有则隐藏)。
/// showResult为true时显示目标是否达成。
/// </summary>
public class LevelTarget : MonoBehaviour
{
    public Text m_TargetText;
    public GameObject m_SuccessNode;
    public GameObject m_FailNode;

    public void ShowTarget(int targetValue, string noTargetText = null, bool isSuccess = true, bool showResult = false)
    {
        TableLevelTarget target = TableManager.GetLevelTarget(item => item.value == targetValue);
        string text = target != null ? Singleton<LanguageManager>.Instance.GetStringByKey(target.uiDesc) : noTargetText;

        // The whole object hides when there is no text to show, e.g. an unknown value with
        // noTargetText left null.
        gameObject.SetActive(!string.IsNullOrEmpty(text));
        if (m_TargetText != null)
        {
            m_TargetText.text = text;
        }
        if (m_SuccessNode != null)
        {
            m_SuccessNode.SetActive(showResult && isSuccess);
        }
        if (m_FailNode != null)
        {
            m_FailNode.SetActive(showResult && !isSuccess);
        }
    }
}
