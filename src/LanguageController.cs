/*
 * Shows a language picker where each LanguageItem toggles a flag object to mark the selection.
 * Start marks the current language without reloading anything; a later pick goes through the
 * currentItem setter, which updates every flag and asks LanguageManager to switch language.
 */
using UnityEngine;

public class LanguageController : UIPopWindow
{
    public LanguageItem[] m_Languages;
    private LanguageItem _currentItem;
    private LanguageItem currentItem
    {
        get
        {
            return _currentItem;
        }
        set
        {
            // Every item's flag is recomputed, so only the new item is marked; setting null clears
            // all flags and skips the language reset.
            _currentItem = value;
            for (int i = 0; i < m_Languages.Length; ++i)
            {
                m_Languages[i].Selected = m_Languages[i] == value;
            }

            if (value != null)
            {
                Singleton<LanguageManager>.Instance.ResetLanguage(value.m_Language);
            }
        }
    }

    void Start()
    {
        SystemLanguage current = Singleton<LanguageManager>.Instance.CurrentLanguage;
        for (int i = 0; i < m_Languages.Length; ++i)
        {
            if (current == m_Languages[i].m_Language)
            {
                m_Languages[i].Selected = true;
                // Writes the backing field directly so opening the window does not call
                // ResetLanguage.
                _currentItem = m_Languages[i];
            }
            else
            {
                m_Languages[i].Selected = false;
            }
        }
    }

    public void OnLanguageChanged(int index)
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        if (m_Languages == null || m_Languages.Length <= index)
        {
            Debug.LogError("Error: OnLanguageChanged invalid index = " + index);
            return;
        }

        // Picking the already selected item returns early, so the language is not reset.
        if (currentItem == m_Languages[index])
        {
            return;
        }

        currentItem = m_Languages[index];
    }
}

public class LanguageItem : MonoBehaviour
{
    public SystemLanguage m_Language;
    public GameObject m_FlagObject;

    /// <summary>
    /// Mirrors the flag object's own active state.
    /// </summary>
    public bool Selected
    {
        get
        {
            return m_FlagObject.activeSelf;
        }
        set
        {
            m_FlagObject.SetActive(value);
        }
    }
}
