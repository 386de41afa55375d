/*
 * Shows a short hint label at a given world position. Create loads a prefab asynchronously,
 * parents it under the UI root's effect layer and calls ShowText, which sets the text and starts a
 * coroutine. One frame later, the coroutine clamps the label's position inside its parent canvas
 * so it stays on screen. If the UI root or effect layer is missing, the loaded object is
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HintText : MonoBehaviour
{
    //文字对象。
    public Text m_Text;

    void Start()
    {
    }

    /// <summary>
    /// 弹出文字
    /// </summary>
    public void ShowText(string description, Vector3 worldPoint)
    {
        transform.position = worldPoint;
        if (m_Text != null)
        {
            m_Text.text = description;
            // 等待一帧后进行位置调整（确保RectTransform已经计算完成）
            StartCoroutine(DelayFixPosition());
        }
    }

    /// <summary>
    /// 延迟修正位置，确保文本不会超出屏幕
    /// </summary>
    private IEnumerator DelayFixPosition()
    {
        // Without this wait, the rect may still hold its size from before the new text was laid
        // out.
        yield return null; // 等待一帧，确保布局计算完成
        
        if (m_Text != null && this != null && this.gameObject != null)
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            if (canvas != null)
            {
                Vector3 textPos = m_Text.transform.position;
                Rect textRect = m_Text.rectTransform.rect;
                Vector2 texPivot = m_Text.rectTransform.pivot;
                
                RectTransform canvasRect = canvas.GetComponent<RectTransform>();
                if (canvasRect != null)
                {
                    Vector3[] canvasPoints = new Vector3[4];
                    // Unity fills the corners as bottom-left, top-left, top-right, bottom-right,
                    // so index 0 is the minimum and index 2 the maximum.
                    canvasRect.GetWorldCorners(canvasPoints);
                    
                    // 修正Y轴：确保文本不超出上下边界
                    textPos.y = Mathf.Min(canvasPoints[2].y - textRect.height * (1f - texPivot.y), textPos.y);
                    // The pivot sets each margin: with height 40 and pivot y 0.5, the pivot stays
                    // at least 20 from each edge. Max runs after Min, so if the text is taller
                    // than the canvas, the bottom edge takes priority.
                    textPos.y = Mathf.Max(canvasPoints[0].y + textRect.height * texPivot.y, textPos.y);
                    
                    // 修正X轴：确保文本不超出左右边界
                    textPos.x = Mathf.Max(canvasPoints[0].x + textRect.width * texPivot.x, textPos.x);
                    // Here Min runs last, so if the text is wider than the canvas, the right edge
                    // takes priority.
                    textPos.x = Mathf.Min(canvasPoints[2].x - textRect.width * (1f - texPivot.x), textPos.x);
                    
                    m_Text.transform.position = textPos;
                }
            }
        }
    }

    public void DestroySelf()
    {
        if (this.gameObject != null)
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    public static void Create(string description, Vector3 worldPoint)
    {
        ResourceManager.LoadUI("Common/Prefabs/hint_error_font", (GameObject obj) =>
        {
            if (obj != null)
            {
                if (UIRoot.Instance != null && UIRoot.Instance.m_Effect != null)
                {
                    // ShowText then replaces the world position, so only the parenting matters
                    // here.
                    obj.transform.SetParent(UIRoot.Instance.m_Effect, false);
                    obj.GetComponent<HintText>().ShowText(description, worldPoint);
                }
                else
                {
                    GameObject.Destroy(obj);
                }
            }
        });
    }
}
