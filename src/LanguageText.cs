/*
 * Keeps a UI Text showing the localized string for m_RealKey. Start finds the Text, fills it once
 * and then subscribes to language change events, so that each later OnNotify refreshes it;
 * OnDestroy unsubscribes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CK.Frameworks;
using CK.Frameworks.Utilities;

[RequireComponent(typeof(Text))]
[Serializable]
public class LanguageText : MonoBehaviour, IEventHandler<LanguageChangedEvent>
{
    public string m_RealKey;
    public bool UsePopup { get; set; }
    protected Text m_Text;

    private void Start()
    {
        m_Text = GetComponent<Text>();
        if (m_Text == null)
        {
            Debug.LogError("Error: LanguageText text component NOT found. key = " + m_RealKey);
            // This destroys only this component, not the GameObject, and returns before
            // subscribing.
            Destroy(this);
            return;
        }

        //Update it first.
        OnNotify(null);

        //Subscribe and hook the event of language changed.
        EventManager.Instance.Subscribe<LanguageChangedEvent>(this);
    }

    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<LanguageChangedEvent>(this);
    }

    public void OnNotify(LanguageChangedEvent msg)
    {
        // This guard skips the update when no Text was found, such as a notification before Start
        // has run.
        if (m_Text)
        {
            m_Text.text = LanguageManager.Instance.GetStringByKey(m_RealKey);
        }
    }
}
