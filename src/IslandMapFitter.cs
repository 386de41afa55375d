/*
 * Keeps a horizontally scrolled map inside limits worked out from the view width, the content
 * width and the content's LayoutGroup padding, clamping the content whenever a drag finds it
 * outside them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(ScrollRect))]
public class IslandMapFitter : MonoBehaviour,IDragHandler {

    public float m_LimitLeft;
    public float m_LimitRight;

    private ScrollRect m_ScrollView;
    private RectTransform content;
    private RectTransform viewRect;

    private IEnumerator Start()
    {
        m_ScrollView = GetComponent<ScrollRect>();
        content = m_ScrollView.content;
        // Waits one frame so layout has sized the rects before the limits are read.
        yield return null;
        InitRange();
    }

    private void InitRange()
    {
        viewRect = m_ScrollView.GetComponent<RectTransform>();
        var layoutGroup = content.GetComponent<LayoutGroup>();
        m_LimitLeft = layoutGroup.padding.left * -1;
        // E.g. view width 1000, content width 3000 and padding 50 on each side give limits -50 and
        // -1950.
        m_LimitRight = viewRect.rect.width - content.rect.width + layoutGroup.padding.right;
    }

    public void OnDrag(PointerEventData data)
    {
        Vector3 pos = content.localPosition;
        // The check uses the position before this drag is applied; when out of range, inertia
        // stops and x snaps to the limit on the side it crossed.
        if (pos.x > m_LimitLeft || pos.x < m_LimitRight)
        {
            m_ScrollView.StopMovement();
            pos.x = pos.x > m_LimitLeft ? m_LimitLeft : m_LimitRight;
            content.localPosition = pos;
        }
        else
        {
            m_ScrollView.OnDrag(data);
        }
    }


}
