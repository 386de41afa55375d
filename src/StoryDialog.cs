/*
 * Shows one side's dialogue box and fills it with the localized string for a story entry's text
 * key.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryDialog : MonoBehaviour
{
    public Text m_Text;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void PlayStory(TableStory story)
    {
        Show();

        // Without an assigned Text the dialog is still shown, but no text is set.
        if (m_Text)
        {
            this.m_Text.text = Singleton<LanguageManager>.Instance.GetStringByKey(story.text);
        }
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
