/*
 * Keeps this RectTransform's size equal to the linked Text's RectTransform size plus padding, on
 * the enabled axes. Update refits every frame, and ExecuteInEditMode makes it do so in the editor
 * as well. SetText forces a canvas update first, so the text's new size is known before fitting.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SizeFitterText : MonoBehaviour
{
    public Text m_Text;
    public Vector2 padding = Vector2.zero;

    public bool m_FitHorizontol = false;
    public bool m_FitVertical = false;

    RectTransform textRect;
    RectTransform rt;

    void Start()
    {
        rt = GetComponent<RectTransform>();
    }

    void Update()
    {
        Fit();
    }

    void Fit()
    {
        if (m_Text == null)
        {
            return;
        }

        // Cached on first use, so assigning a different m_Text later still fits against the old
        // RectTransform.
        if (textRect == null)
        {
            textRect = m_Text.GetComponent<RectTransform>();
        }

        var sizeDelta = rt.sizeDelta;
        if (m_FitVertical)
        {
            // Example: a text height of 40 with padding.y of 10 gives a height of 50. Disabled
            // axes keep the current value copied from rt.
            sizeDelta.y = textRect.sizeDelta.y + padding.y;
        }
        if (m_FitHorizontol)
        {
            sizeDelta.x = textRect.sizeDelta.x + padding.x;
        }
        rt.sizeDelta = sizeDelta;

    }

    public void SetText(string text)
    {
        if (rt == null)
        {
            rt = GetComponent<RectTransform>();
        }

        m_Text.text = text;
        // force update canvas
        Canvas.ForceUpdateCanvases();
        Fit();
    }
}
