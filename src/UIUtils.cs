/*
 * Static helpers for uGUI buttons, for scrolling a ScrollRect to one of its children, and for
 * spawning a reward effect on the effect layer; none of them keeps state between calls.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UIUtils
{
    public static void SetButtonText(Button button, string text)
    {
        // The true argument includes inactive children, so a hidden label is still found; a button
        // with no Text is left unchanged.
        Text label = button.GetComponentInChildren<Text>(true);
        if (label != null)
        {
            label.text = text;
        }
    }

    public static void SetActive(Button button, bool active)
    {
        button.gameObject.SetActive(active);
    }

    // Scrolls so that item, a child of the content, comes into view (children are taken as rows of one size).
    public static void ScrollRectFocusTo(ScrollRect scrollRect, GameObject item)
    {
        RectTransform content = scrollRect.content;
        RectTransform view = (RectTransform)scrollRect.transform;
        int count = content.childCount;
        if (count == 0)
        {
            return;
        }
        int index = item.transform.GetSiblingIndex();
        Vector2 position = content.anchoredPosition;
        if (scrollRect.vertical)
        {
            // Rows share the content height equally: 10 children in 500 units make rows of 50, so
            // index 2 gives 100, while index 7 gives 350, which is clamped to 500 - 300 = 200 when
            // the view is 300 high.
            float row = content.rect.height / count;
            position.y = Mathf.Clamp(index * row, 0, Mathf.Max(0, content.rect.height - view.rect.height));
        }
        else
        {
            float column = content.rect.width / count;
            // Horizontal content moves left to scroll, hence the negated offset under the same
            // clamp.
            position.x = -Mathf.Clamp(index * column, 0, Mathf.Max(0, content.rect.width - view.rect.width));
        }
        content.anchoredPosition = position;
    }

    // A "+amount" effect at a world position on the effect layer; the effect removes itself when it ends.
    public static void ShowRewardEffect(PropsType type, int amount, Vector3 worldPos)
    {
        ResourceManager.LoadUI("Common/Prefabs/reward_" + type.ToString().ToLower(), (GameObject obj) =>
        {
            // A null object means no prefab was loaded, and nothing is shown.
            if (obj == null)
            {
                return;
            }
            obj.transform.SetParent(UIRoot.Instance.m_Effect, false);
            obj.transform.position = worldPos;
            obj.transform.ResetPositionZ();
            CommonRewardController controller = obj.GetComponent<CommonRewardController>();
            if (controller != null)
            {
                controller.SetNum(amount);
            }
        });
    }
}
