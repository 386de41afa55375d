using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Combo controller.
/// </summary>
public class ComboController : MonoBehaviour
{
    public Text m_Text;
    public GameObject m_Effect;

    /// <summary>
    /// Plaies the specified combo.
    /// </summary>
    /// <param name="combo">Combo.</param>
    public void Play(int combo, int order)
    {
        m_Text.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_combo), combo);
        if (m_Effect != null)
        {
            m_Effect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder += order;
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
