/*
 * Drives a circular highlight through the material of its Image. ChangeTarget sets a center in
 * this object's local space and a target radius, starting the drawn radius at 1.5 times the
 * target. Update then eases the drawn radius down with SmoothDamp. A description label is placed
 * above the circle and, one frame later, clamped inside the panel before an optional timeout
 * callback fires.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TargetMask : MonoBehaviour
{
    public Text m_Text;
    /// <summary>
    /// The target center in this object's local space, kept in x and y; it also positions the
    /// label.
    /// </summary>
    private Vector4 center;

    private Material material;
    private float yVelocity; //计算缓动所用到的浮动。
    public float smoothDuration = 0.2f; //缓动曲线的改变速率。

    public float targetRadius { get; set; }
    public float currentRadius { get; set; }

    private Vector2 worldCenter = Vector2.zero;
    private Coroutine timeoutRoutine;

    void Start() { }

    void OnDestroy()
    {
        // Resets the shader's center and radius so the material keeps no highlight after this
        // object is destroyed.
        if (material != null)
        {
            material.SetVector("_Center", Vector4.zero);
            material.SetFloat("_Silder", 0);
        }
    }

    private void Update()
    {
        // Easing stops once the radius is approximately at the target, and the material is not
        // written when a step barely changes the value.
        if (!Mathf.Approximately(currentRadius, targetRadius))
        {
            var value = Mathf.SmoothDamp(currentRadius, targetRadius, ref yVelocity, smoothDuration);

            if (!Mathf.Approximately(value, currentRadius))
            {
                currentRadius = value;
                material.SetFloat("_Silder", currentRadius);
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void ChangeTarget(RectTransform rectTransform, string description, int timeout,
        Action onTimeout)
    {
        // The target radius is half the larger side, so a 200 by 100 rect gives 100, and the
        // animation starts at 150.
        targetRadius = Mathf.Max(rectTransform.rect.width, rectTransform.rect.height) / 2;

        // The rect's center is converted to world space and then into this mask's local space for
        // the shader.
        worldCenter = rectTransform.TransformPoint(rectTransform.rect.center);
        Vector2 targetLocalScreen = transform.InverseTransformPoint(worldCenter);
        center = new Vector4(targetLocalScreen.x, targetLocalScreen.y, 0, 0);

        material = GetComponent<Image>().material;
        material.SetVector("_Center", center);
        currentRadius = targetRadius * 1.5f;
        material.SetFloat("_Silder", currentRadius);

        Show();
        ShowText(description);
        // Any running timeout is stopped first, so only the latest target's callback can fire;
        // without onTimeout nothing is scheduled.
        if (timeoutRoutine != null)
        {
            StopCoroutine(timeoutRoutine);
            timeoutRoutine = null;
        }
        if (onTimeout != null)
        {
            timeoutRoutine = StartCoroutine(OnTimeout(timeout, onTimeout));
        }
    }

    /// <summary>
    /// Works like the rect overload but takes a world point and radius directly, so radius 40
    /// starts the circle at 60.
    /// </summary>
    public void ChangeTarget(Vector2 worldPoint, int radius, string description, int timeout, Action onTimeout)
    {
        worldCenter = worldPoint;
        targetRadius = radius;
        currentRadius = radius * 1.5f;
        Vector3 localScreen = transform.InverseTransformPoint(worldPoint);
        center = new Vector4(localScreen.x, localScreen.y, 0, 0);
        material = GetComponent<Image>().material;
        material.SetVector("_Center", center);
        material.SetFloat("_Silder", currentRadius);

        Show();
        ShowText(description);
        if (timeoutRoutine != null)
        {
            StopCoroutine(timeoutRoutine);
            timeoutRoutine = null;
        }
        if (onTimeout != null)
        {
            timeoutRoutine = StartCoroutine(OnTimeout(timeout, onTimeout));
        }
    }

    private void ShowText(string description)
    {
        if (m_Text != null)
        {
            m_Text.text = description;
            var pos = m_Text.transform.localPosition;
            pos.x = center.x;
            // The label's position is set one radius above the center, at the top of the circle.
            pos.y = center.y + targetRadius;
            m_Text.transform.localPosition = pos;
        }
    }

    private IEnumerator OnTimeout(int timeout, Action onTimeout)
    {
        // The clamp runs one frame after the label has been placed.
        yield return null;

        if (m_Text != null)
        {
            var pos = m_Text.transform.localPosition;
            var rect = m_Text.rectTransform.rect;
            var pivot = m_Text.rectTransform.pivot;
            var panelTransform = GetComponent<RectTransform>();
            if (panelTransform != null)
            {
                var corners = new Vector3[4];
                panelTransform.GetLocalCorners(corners);
                // Corners 0 and 2 are the panel's bottom-left and top-right corners. With pivot
                // 0.5 and label height 40, the label's position is kept at least 20 units inside
                // the top and bottom edges.
                pos.y = Mathf.Min(corners[2].y - rect.height * (1 - pivot.y), pos.y);
                pos.y = Mathf.Max(corners[0].y + rect.height * pivot.y, pos.y);
                pos.x = Mathf.Max(corners[0].x + rect.width * pivot.x, pos.x);
                pos.x = Mathf.Min(corners[2].x - rect.width * (1 - pivot.x), pos.x);
            }
            m_Text.transform.localPosition = pos;
        }

        // The timeout is counted in seconds, starting after the clamp frame.
        yield return new WaitForSeconds(timeout);
        if (onTimeout != null)
        {
            onTimeout();
        }
    }

    public void DestroySelf()
    {
        if (this.gameObject != null)
        {
            Destroy(this.gameObject);
        }
    }
}
